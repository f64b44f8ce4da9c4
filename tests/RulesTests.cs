/*
 * Tests GamePrefs, RandomBalls and PurchaseHelper in process. The constructor points ObscuredPrefs
 * at a new empty temporary file and Dispose deletes it, so each test starts with no stored values.
 * Dump turns an object graph into text so that two graphs can be compared as strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Game.Contracts;
using Assets.Game.Contracts.Serialize;
using Assets.Game.Enums;
using Assets.Game.Tools;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the jobs rest on: saves, the random sequence, progress, difficulty and the store.
/// </summary>
public class RulesTests : IDisposable
{
    private readonly string _prefs = Path.GetTempFileName();

    public RulesTests()
    {
        ObscuredPrefs.FilePath = _prefs;
    }

    public void Dispose()
    {
        File.Delete(_prefs);
    }

    /// <summary>
    /// Public fields, depth first, as text.
    /// </summary>
    private static string Dump(object value)
    {
        // Leaves print through ToString with a ";" after them; null prints as ";" alone.
        if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
        {
            return value + ";";
        }
        // Strings are handled above, so they are printed whole and not split into characters.
        if (value is IEnumerable list)
        {
            return "[" + string.Concat(list.Cast<object>().Select(Dump)) + "]";
        }
        // Only public instance fields are dumped; properties take no part in the comparison.
        return "{" + string.Concat(value.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Select(f => f.Name + "=" + Dump(f.GetValue(value)))) + "}";
    }

    [Fact]
    public void SavedGameComesBackFieldForField()
    {
        // Every field gets a value other than its default, including a nested RandomInfo, a null
        // list element and a null Queue. A field the save drops or changes then shows up as a
        // different dump.
        var random = new RandomInfo { State = BallState.Queue, GameRandom = new RandomInfo { State = BallState.Game, TypeCount = 5, Seed = 7, NextCount = 3 }, TypeCount = 5, Seed = 11, NextCount = 9 };
        var ball = new BallInfo { LayerType = LayerType.Queued, IsRbKinematic = true, Position = new Vector3(1, 2, 3), Velocity = new Vector3(-4, 5, 0.5f), Id = 17, TypeId = 3, State = BallState.Dark, SpecState = SpecState.Electro, IsDeadAsElectro = true, CurrentDirection = new Vector2(0.25f, -1), IsForseSpecBall = true };
        var save = new SaveGameInfo
        {
            LevelIndex = 4, CurrentYPosition = 12.5f, PrevLine = new List<int> { -1, 17 }, PrevTypes = new List<int> { 7, 3 },
            Randoms = new List<RandomInfo> { random, null }, IsSeven = true, BlackBallsCount = 1, MaxBlackBallsCount = 2,
            MaxLineCount = 20, LineIndex = 6, CameraPosition = new Vector3(0, 30, -100), TypesExists = new List<bool> { true, false },
            Balls = new List<BallInfo> { ball }, Count = 9, GameCount = 8, MaxScore = 40.5f, IsFromLevels = true, BallCount = 10,
            MaxBallCount = 30, Score = 21, Queue = null, ForceMax = 6, BallMax = 2, ForceCount = 5, SelectedBall = 17, IsBallReady = true
        };

        GamePrefs.SaveGame(save);

        Assert.Equal(Dump(save), Dump(GamePrefs.GetSavedGame()));
        GamePrefs.DeleteSavedGame();
        // After deletion no saved game is returned.
        Assert.Null(GamePrefs.GetSavedGame());
    }

    [Fact]
    public void RestoredRandomDrawsWhatTheOriginalWouldHaveDrawn()
    {
        var original = new RandomBalls(12, BallState.Queue, new RandomBalls(12, BallState.Game, null));
        var types = new[] { 0, 1, 2, 3, 0, 1, 2, 7 };
        for (int i = 0; i < 5; i++)
        {
            // Five draws move the original off its seed before it is saved.
            original.NextTypeId(false, types, i);
        }

        var restored = RandomBalls.Deserialize(original.Serialize());

        for (int i = 0; i < 30; i++)
        {
            // Thirty draws in step, cycling the index 0 to 7, must give the same types.
            Assert.Equal(original.NextTypeId(false, types, i % 8), restored.NextTypeId(false, types, i % 8));
        }
    }

    [Fact]
    public void StarsKeepTheBestAndTheFirstUnfinishedLevelBoundsTheSelection()
    {
        GamePrefs.OnWinGame(0, 2);
        // A worse result of 1 star for level 0 keeps the earlier 2.
        GamePrefs.OnWinGame(0, 1);
        GamePrefs.OnWinGame(1, 3);

        byte[] levels = GamePrefs.GetLevels();
        Assert.Equal(new byte[] { 2, 3, 0 }, levels.Take(3));
        Assert.Equal(8000, levels.Length);
        // Levels 0 and 1 have stars, so 2 is the first unfinished one out of 8000.
        Assert.Equal(2, GamePrefs.GetFirstNotComplitedLevel(levels));

        GamePrefs.SelectedLevel = 50;
        GamePrefs.CheckSelectedLevel();
        // A selection of 50 is pulled back to the first unfinished level, 2.
        Assert.Equal(2, GamePrefs.SelectedLevel);
    }

    [Fact]
    public void DifficultyScalesNeverGoBelowOne()
    {
        GamePrefs.CurrentForceMax = 1.5f;
        GamePrefs.CurrentForceMax -= 0.7f;
        GamePrefs.CurrentForceMax -= 0.7f;
        // 1.5 minus 0.7 twice would be 0.1; the stored value is held at 1.
        Assert.Equal(1f, GamePrefs.CurrentForceMax);

        GamePrefs.AppendResult(0, 1, 0.2f);
        // A result of 0.2 gives modifier 1, not less, and a result of 3 gives 2.
        Assert.Equal(1f, GamePrefs.GetCurrentScoreModifier(0, false));
        GamePrefs.AppendResult(0, 1, 3);
        Assert.Equal(2f, GamePrefs.GetCurrentScoreModifier(0, false));
    }

    [Fact]
    public void OnlyAPaidPurchaseGrantsAnything()
    {
        int bombs = GamePrefs.BombCount;
        int electros = GamePrefs.ElectroCount;
        PurchaseHelper.OpenStore();

        // Without a paid mark these purchases change no counts and do not disable ads.
        PurchaseHelper.Purchase(PurchaseType.bombpack10);
        PurchaseHelper.Purchase(PurchaseType.disableads);
        Assert.Equal(bombs, GamePrefs.BombCount);
        Assert.Equal(electros, GamePrefs.ElectroCount);
        Assert.False(GamePrefs.IsDisabledAds);
        Assert.False(PurchaseHelper.IsPurchased(PurchaseType.disableads));

        // After the store marks "bombpack5" as paid, buying it adds 5 bombs and 5 electro balls.
        Billing.MarkPaidForTest("bombpack5");
        PurchaseHelper.Purchase(PurchaseType.bombpack5);
        Assert.Equal(bombs + 5, GamePrefs.BombCount);
        Assert.Equal(electros + 5, GamePrefs.ElectroCount);
    }
}
