/*
 * Plays the end-of-level star reveal and picks the matching caption. Show checks the star count,
 * turns every star image off and starts the DoAnimation coroutine. The coroutine lights the earned
 * stars one at a time, each with its own sound. It also lights the next star, makes it blink and
 * then turns it off again. Finally it refreshes the WinFrame colours and sets the caption text,
 * which is chosen from the star count.
 */
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Game.Helpers;
using Assets.Game.Enums;
using Assets.Game.Tools;
using TMPro;
using Assets.Game.UI.Frames;

public class StarsBlinkEffect : MonoBehaviour {

    [Tooltip("Спрайт для зажженой звездочки")]
    public Sprite EnabledStarSprite;
    [Tooltip("Список для выключенной звездочки")]
    public Sprite DisabledStarSprite;
    [Tooltip("Список звездочек")]
    public Image[] StarsCollection;

    public TextMeshProUGUI StarText;

    public WinFrame RefreshColorsFrame;

    [Tooltip("Сколько звезд (результат)")]
    int _result = 2;

    [Tooltip("Время зажигания звездочки")]
    public float EnableTimeInterval = 0.55f;

    [Tooltip("Время мерцания звездочки")]
    public float DisableTimeInterval = 0.5f;

    [Tooltip("Частота мерцания звездочки (раз за время мерцания)")]
    public float DisableFrequency = 6;

    [Tooltip("Процент активности мерцания")]
    public float DisableFrequencyPercent = 0.4f;
    /// <summary>
    /// Lights _result + 1 stars, capped at the array length, so the first unearned star is lit too;
    /// that extra star is the one that blinks and is switched off at the end.
    /// </summary>
    public IEnumerator DoAnimation()
    {
        yield return new WaitForSeconds(EnableTimeInterval);

        for (int i = 0; i < Mathf.Min(StarsCollection.Length, (_result + 1)); i++)
        {
            StarsCollection[i].sprite = EnabledStarSprite;
            // Only the first three stars have their own sound; a star at index 3 or above lights
            // without one.
            switch (i)
            {
                case 0:
                    AudioHelper.PlaySound(SoundType.Star_0);
                    break;
                case 1:
                    AudioHelper.PlaySound(SoundType.Star_1);
                    break;
                case 2:
                    AudioHelper.PlaySound(SoundType.Star_2);
                    break;
            }
            yield return new WaitForSeconds(EnableTimeInterval);
        }

        // With the defaults, delta = 0.5 / 6 * 0.4 ≈ 0.033 s shown and tetha = 0.033 / 0.4 * 0.6 =
        // 0.05 s, so each blink cycle lasts about 0.083 s.
        float delta = DisableTimeInterval / DisableFrequency * DisableFrequencyPercent;
        float tetha = delta / DisableFrequencyPercent * (1 - DisableFrequencyPercent);
        float timer = 0;

        // Picks the star to blink and finish on: the first unearned star, or the last star when
        // every star was earned (result 3 of 3 gives index 2).
        int index = _result == StarsCollection.Length ? _result - 1 : _result;

        // "моргание" первой неактивной звезды
        if (_result < 3)
        {
            AudioHelper.PlaySound(SoundType.Loss);
            // timer grows by one full cycle per pass, so the defaults give about six dark/lit
            // flashes across DisableTimeInterval.
            while (timer < DisableTimeInterval)
            {
                yield return new WaitForSeconds(delta);
                StarsCollection[index].sprite = DisabledStarSprite;
                yield return new WaitForSeconds(tetha);
                StarsCollection[index].sprite = EnabledStarSprite;
                timer += delta + tetha;
            }
        }


        yield return new WaitForSeconds(delta);

        // Если 3 звезды - звук победы
        if (_result == 3)
            AudioHelper.PlaySound(SoundType.LevelComplete);

        RefreshColorsFrame.RefreshColors();

        RefreshStarText();
        // The blinking star ends dark unless every star was earned, in which case it stays lit.
        StarsCollection[index].sprite = _result < StarsCollection.Length ? DisabledStarSprite : EnabledStarSprite;
    }

    public void RefreshStarText()
    {
        StarText.text = GetStarText();
    }

    /// <summary>
    /// Results 0 and 1 share one caption and 2 has its own. Any higher result picks a random
    /// WinType value from 2 to 10, because the integer Random.Range excludes its upper bound.
    /// </summary>
    string GetStarText()
    {
        switch (_result)
        {
            case 0:
            case 1: return TranslateHelper.GetTextValue(WinType.C_GIVE_MORE.ToString());
            case 2: return TranslateHelper.GetTextValue(WinType.C_DOING_GREAT.ToString());
            default:
                {
                    int i = UnityEngine.Random.Range(2, 11);
                    return TranslateHelper.GetTextValue(((WinType)i).ToString());
                }
        }
    }

    /// <summary>
    /// Throws if stars is negative or larger than the number of star images. StarText is cleared
    /// first, so no caption shows until the animation finishes.
    /// </summary>
    public void Show(int stars)
    {
        StarText.text = string.Empty;
        _result = stars;
        if (_result > StarsCollection.Length)
        {
            throw new InvalidOperationException("StarsEffectController: result value greater then stars collection length");
        }

        if (_result < 0)
        {
            throw new InvalidOperationException("StarsEffectController: result less then zero!");
        }

        // Every star starts dark, because DoAnimation only ever switches stars on, apart from the
        // final blinking one.
        for (int i = 0; i < StarsCollection.Length; i++)
        {
            StarsCollection[i].sprite = DisabledStarSprite;
        }

        StartCoroutine(DoAnimation());
    }
}
