/*
 * Controls one ball: its physics setup per layer, launching from the queue, joining other balls on
 * trigger contact, bomb and electro overlays, freezing, and saving to and loading from BallInfo.
 * CheckCaches looks up child components on first use and creates six disabled spring joints.
 * SetLayer, SetSpecState, SetAsKinematic and the full SetPosition call it first, so they work on a
 * freshly created ball. While IsFromQueue is set, Update overwrites the ball's velocity every
 * frame along CurrentDirection. AppendJoint clears that flag once the ball attaches to another
 * ball, and it hands matching same-type groups to BallContainer for possible removal.
 */
using Assets.Game.Contracts;
using Assets.Game.Contracts.Serialize;
using Assets.Game.Enums;
using Assets.Game.Helpers;
using Assets.Game.Queue;
using System;
using UnityEngine;

public class Ball : MonoBehaviour
{
    private GameObject _selected;
    private CircleCollider2D _realCollider;
    /// <summary>
    /// The collider on the ball object itself, which SetPosition sizes larger than _realCollider;
    /// that object's name is the ball Id, which OnTriggerEnter2D on other balls parses back.
    /// </summary>
    private CircleCollider2D _jointCollider;
    private Transform _tr;
    private Rigidbody2D _rb;
    private TrailRenderer _trailRenderer;
    private ParticleSystem _hitParticle;
    private SpriteRenderer _sprite;
    private SpriteRenderer _bombSprite;
    /// <summary>
    /// Set at the end of Deserialize; AppendJoint plays no hit sounds for 800 ms after it, so joins
    /// made right after loading stay silent.
    /// </summary>
    private DateTime _deserializeTime;
    public JointCollection Joints;

    public bool IsKinematic;
    /// <summary>
    /// Alternates on each CheckState call for bomb and electro balls and selects the On or Off
    /// overlay sprite.
    /// </summary>
    private bool _isBombChecked;
    public int Id;
    public int TypeId;
    public DateTime UpdatedTime;
    public BallState State;
    public SpecState SpecState;
    public bool IsFromQueue;
    public int BallSize;
    public bool IsDeadAsElectro;
    public Vector2 CurrentDirection;
    public bool IsForseSpecBall;
    /// <summary>
    /// _isFreezed halts Update's velocity override; _frVelocity keeps the velocity saved by
    /// SetFreeze(true) so unfreezing can restore it.
    /// </summary>
    private bool _isFreezed;
    private Vector3 _frVelocity;
    public Color BallColor;
    public Color ShadowColor;

    /// <summary>
    /// A launched ball in play moves at a fixed 1800 units per second along CurrentDirection,
    /// replacing gravity and collision effects each frame; direction (3,4) gives velocity
    /// (1080,1440). This stops when the ball is frozen or AppendJoint clears IsFromQueue.
    /// </summary>
    private void Update()
    {
        if (_isFreezed)
        {
            return;
        }

        if (IsFromQueue && State == BallState.Game)
        {
            _rb.velocity = CurrentDirection.normalized * 1800;
        }
    }

    /// <summary>
    /// State is assigned before SetPosition because SetPosition derives IsFromQueue from it. The
    /// saved flags, rigidbody kinematic setting and velocity are applied after SetLayer so they
    /// replace what SetLayer forces.
    /// </summary>
    public void Deserialize(Transform parent, BallInfo info, int ballSize)
    {
        this.TypeId = info.TypeId;
        this.State = info.State;
        if (info.State == BallState.Game)
        {
            SetPosition(parent, info.Position, ballSize, BallContainer.Instanse.BallMaterials[info.TypeId], BallContainer.Instanse.Colors[info.TypeId], BallContainer.Instanse.ShadowColors[info.TypeId], info.SpecState);
        }
        else
        {
            if (info.LayerType == LayerType.Queue)
            {
                // SetLayer(Queue) below shifts z by -50, so adding 50 here keeps the saved depth:
                // a saved z of 0 becomes 50, then 0 again.
                SetPosition(QueueBoard.Instanse.transform, info.Position - new Vector3(0, 0, -50), ballSize, BallContainer.Instanse.BallMaterials[info.TypeId], BallContainer.Instanse.Colors[info.TypeId], BallContainer.Instanse.ShadowColors[info.TypeId], info.SpecState);
            }
            else
            {
                SetPosition(QueueBoard.Instanse.transform, info.Position, ballSize, BallContainer.Instanse.BallMaterials[info.TypeId], BallContainer.Instanse.Colors[info.TypeId], BallContainer.Instanse.ShadowColors[info.TypeId], info.SpecState);
            }
        }

        SetLayer(info.LayerType);
        CurrentDirection = info.CurrentDirection;
        Id = info.Id;
        _isBombChecked = info.IsBombChecked;
        IsDeadAsElectro = info.IsDeadAsElectro;
        IsForseSpecBall = info.IsForseSpecBall;
        IsFromQueue = info.IsFromQueue;
        IsKinematic = info.IsKinematic;
        _rb.isKinematic = info.IsRbKinematic;
        UpdatedTime = DateTime.Now;
        _rb.velocity = info.Velocity;
        this.name = Id.ToString();
        _deserializeTime = DateTime.Now;
    }

    /// <summary>
    /// Serialize current ball
    /// </summary>
    public BallInfo Serialize()
    {
        // The layer is stored as its LayerType value so Deserialize can reapply it through
        // SetLayer; the position is in world space.
        return new BallInfo
        {
            CurrentDirection = CurrentDirection,
            Id = Id,
            IsBombChecked = _isBombChecked,
            IsDeadAsElectro = IsDeadAsElectro,
            IsForseSpecBall = IsForseSpecBall,
            IsFromQueue = IsFromQueue,
            IsKinematic = IsKinematic,
            IsRbKinematic = _rb.isKinematic,
            LayerType = (LayerType)gameObject.layer,
            Position = _tr.position,
            SpecState = SpecState,
            State = State,
            TypeId = TypeId,
            Velocity = _rb.velocity
        };
    }

    /// <summary>
    /// Check is velocity zero or not
    /// </summary>
    /// <returns>Velocity zero bool</returns>
    public bool IsZeroVelocity()
    {
        // True for any speed below 0.1 in any direction, not only at exact rest.
        return Vector2.Distance(_rb.velocity, Vector2.zero) < 0.1f;
    }

    /// <summary>
    /// Get ball position from world
    /// </summary>
    public Vector3 GetWorldPosition()
    {
        return _tr.position;
    }

    /// <summary>
    /// Event for bomb/electro ball
    /// </summary>
    public void CheckState()
    {
        // Shows the On sprite when the flag is set and then flips the flag, so repeated calls
        // alternate On and Off; states other than Bomb and Electro leave both sprite and flag
        // untouched.
        switch (SpecState)
        {
            case SpecState.Bomb:
                _bombSprite.sprite = _isBombChecked ? BallContainer.Instanse.BombSpriteOn : BallContainer.Instanse.BombSpriteOff;
                break;
            case SpecState.Electro:
                _bombSprite.sprite = _isBombChecked ? BallContainer.Instanse.ElectoSpriteOn : BallContainer.Instanse.ElectoSpriteOff;
                break;
            default:
                return;
        }

        _isBombChecked = !_isBombChecked;
    }

    /// <summary>
    /// Append special state of ball
    /// </summary>
    /// <param name="state">Bomb/Electro State</param>
    public void SetSpecState(SpecState state)
    {
        // Caches must exist before _bombSprite is used; CheckState runs only after SpecState is
        // stored because it switches on that field.
        CheckCaches();
        switch (state)
        {
            case SpecState.Bomb:
            case SpecState.Electro:
                _bombSprite.enabled = true;
                break;
            default:
                _bombSprite.enabled = false;
                break;
        }

        SpecState = state;
        CheckState();
    }

    /// <summary>
    /// Freeze current ball physics
    /// </summary>
    /// <param name="freeze">Is freeze</param>
    public void SetFreeze(bool freeze)
    {
        // The flag alone stops Update's override. Game balls that are not kinematic also have
        // their velocity saved and their body made kinematic, and unfreezing restores both;
        // kinematic or queued balls get only the flag.
        _isFreezed = freeze;

        if (State == BallState.Game && !this.IsKinematic)
        {
            if (freeze)
            {
                _frVelocity = _rb.velocity;
                _rb.isKinematic = true;
            }
            else
            {
                _rb.isKinematic = false;
                _rb.velocity = _frVelocity;
            }
        }
    }

    /// <summary>
    /// Play hit particle
    /// </summary>
    public void PlayHit()
    {
        _hitParticle.Play(true);
    }

    /// <summary>
    /// Select current ball
    /// </summary>
    /// <param name="isSelected">Is ball selected</param>
    public void SetAsSelected(bool isSelected)
    {
        _selected.SetActive(isSelected);
    }

    /// <summary>
    /// Append joint by another ball
    /// </summary>
    /// <param name="ball">Another</param>
    /// <returns>Is append jount success</returns>
    public bool AppendJoint(Ball ball)
    {
        // The limit of six matches the spring joints CheckCaches creates for each ball.
        if (this.Joints.JointCount >= 6)
        {
            return false;
        }

        if (ball == null)
        {
            Debug.Log("Ball not found");
            return false;
        }

        if (this.Joints.ContainsJoint(ball.Id))
        {
            return false;
        }

        bool isSound = (DateTime.Now - _deserializeTime).TotalMilliseconds > 800;

        _rb.fixedAngle = true;
        ball._rb.fixedAngle = true;

        _trailRenderer.enabled = false;
        ball._trailRenderer.enabled = false;

        // The link is recorded on both balls, with true passed for this ball's side and false for
        // the other's.
        this.Joints.AppendJoint(ball, ball._rb, true);
        ball.Joints.AppendJoint(this, _rb, false);

        // Only balls of equal type form a match, and type 7 never does; a kinematic ball still
        // links but starts no match check.
        if (TypeId == ball.TypeId && TypeId != 7)
        {
            if (!IsKinematic)
            {
                // This ball's special state wins, then the other ball's: a plain ball joining a
                // Bomb ball of its type passes Bomb.
                SpecState spec = SpecState.None;

                if (SpecState != SpecState.None)
                {
                    spec = SpecState;
                }
                else
                {
                    if (ball.SpecState != SpecState.None)
                    {
                        spec = ball.SpecState;
                    }
                }

                BallContainer.Instanse.TryAppendToDelete(this.Joints.HitJoint(isSound, spec), this);

                if (isSound)
                {
                    AudioHelper.PlaySound(SoundType.Hit);
                }
            }
        }
        else
        {
            // A mismatched join involving a launched ball plays the empty-hit sound instead.
            if (IsFromQueue || ball.IsFromQueue)
            {
                if (isSound)
                {
                    AudioHelper.PlaySound(SoundType.HitEmpty);
                }
            }
        }

        // Clearing both flags ends Update's fixed-speed override, leaving the joined balls to
        // physics.
        ball.IsFromQueue = false;
        IsFromQueue = false;
        return true;
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        // Balls on queue layers ignore trigger contacts.
        if (gameObject.layer != (int)LayerType.Balls)
        {
            return;
        }

        int id;
        // Colliders whose object name is not a number, such as a wallcollision child, are skipped.
        if (!int.TryParse(collider.name, out id))
        {
            return;
        }

        var ball = BallCollection.Balls[id];
        AppendJoint(ball);
    }

    /// <summary>
    /// Rechecks this ball's joint group for a match without sound or special state; type 7 is
    /// skipped, as in AppendJoint.
    /// </summary>
    public void CheckKineticBalls()
    {
        if (TypeId == 7)
        {
            return;
        }

        BallContainer.Instanse.TryAppendToDelete(Joints.HitJoint(false, SpecState.None), this);
    }

    /// <summary>
    /// Each reference is looked up only while it is null, so the child objects named in these paths
    /// must exist under the ball.
    /// </summary>
    private void CheckCaches()
    {
        if (_rb == null)
        {
            _rb = gameObject.rigidbody2D;
        }

        if (_tr == null)
        {
            _tr = gameObject.transform;
        }

        if (_selected == null)
        {
            _selected = _tr.FindChild("Selected").gameObject;
        }

        if (_sprite == null)
        {
            _sprite = _tr.FindChild("draw/sprite").GetComponent<SpriteRenderer>();
        }

        if (_bombSprite == null)
        {
            _bombSprite = _tr.FindChild("draw/bomb").GetComponent<SpriteRenderer>();
        }

        if (_trailRenderer == null)
        {
            _trailRenderer = _tr.GetComponent<TrailRenderer>();
        }

        if (_realCollider == null)
        {
            // Both colliders are filled together under the single _realCollider check.
            _jointCollider = _tr.GetComponent<CircleCollider2D>();
            _realCollider = _tr.FindChild("wallcollision").GetComponent<CircleCollider2D>();
        }

        if (_hitParticle == null)
        {
            _hitParticle = _tr.FindChild("HitParticle").GetComponent<ParticleSystem>();
        }

        // Adds six disabled spring joints once and passes them to JointCollection, matching the
        // six-joint limit in AppendJoint.
        if (Joints == null)
        {
            var joints = new SpringJoint2D[6];
            for (int i = 0; i < joints.Length; i++)
            {
                var j = _tr.gameObject.AddComponent<SpringJoint2D>();
                j.enabled = false;
                joints[i] = j;
            }

            Joints = new JointCollection(this, _tr, joints);
        }
    }

    /// <summary>
    /// Get current velocity
    /// </summary>
    /// <returns>Velocity</returns>
    public Vector2 GetRbVelocity()
    {
        return _rb.velocity;
    }

    /// <summary>
    /// Physics reflection from mirror walls by X
    /// </summary>
    public void PhysReflection()
    {
        // Flips only the horizontal direction; for a launched ball, Update applies it on the next
        // frame.
        CurrentDirection = new Vector2(CurrentDirection.x * -1, CurrentDirection.y);
    }

    /// <summary>
    /// Start forcing ball in queue
    /// </summary>
    /// <param name="gameCamera">Main game camera</param>
    /// <param name="screenPositionFrom">First touch position</param>
    /// <returns>Is forcing success</returns>
    public bool Force(Camera gameCamera, Vector3 screenPositionFrom)
    {
        // The direction runs from the ball's screen position to the touch, and a touch level with
        // or below the ball is refused. For a ball at (100,50), a touch at (100,200) gives (0,1)
        // and launches, while a touch at (100,20) returns false.
        var screenPos = gameCamera.WorldToScreenPoint(_tr.position);
        var direction = (screenPositionFrom - screenPos).normalized;
        if (direction.y <= 0)
        {
            return false;
        }

        // Moving to the Balls layer reparents the ball to the board and lets its trigger join
        // other balls.
        SetLayer(LayerType.Balls);
        BallCollection.AppendGameCount();
        AudioHelper.PlaySound(SoundType.Splash);
        State = BallState.Game;
        this.SetAsKinematic(false, false);
        this.CurrentDirection = direction;
        _trailRenderer.enabled = true;
        return true;
    }

    /// <summary>
    /// Force appending by layer type
    /// </summary>
    /// <param name="type">Layer type</param>
    public void SetLayer(LayerType type)
    {
        // Layers other than the three cases below change only the layer number.
        CheckCaches();
        gameObject.layer = (int)type;

        switch (type)
        {
            case LayerType.Balls:
                _rb.mass = 1;
                _rb.gravityScale = 24;
                _rb.fixedAngle = true;
                _tr.localScale = new Vector3(1, 1, 1);
                _tr.rotation = Quaternion.identity;
                _tr.SetParent(BallContainer.Instanse.transform);
                // The wall collider goes on the BeamCollision layer, which the sight's raycast hits,
                // rather than the Balls layer.
                _realCollider.gameObject.layer = (int)LayerType.BeamCollision;
                break;
            case LayerType.Queued:
                // Queued balls are heavier and forced kinematic; the Balls case leaves isKinematic
                // as it was.
                _rb.mass = 6;
                _rb.gravityScale = 16;
                _rb.fixedAngle = true;
                _rb.isKinematic = true;
                _tr.localScale = new Vector3(1, 1, 1);
                _tr.rotation = Quaternion.identity;
                _realCollider.gameObject.layer = (int)type;
                break;
            case LayerType.Queue:
                _rb.mass = 1;
                // Negative gravity on a kinematic body; the ball shrinks to 0.68 scale and shifts
                // z by -50, which Deserialize compensates for.
                _rb.gravityScale = -100;
                _rb.fixedAngle = false;
                _tr.localScale = new Vector3(0.68f, 0.68f, 0.68f);
                _tr.rotation = Quaternion.identity;
                _tr.position = _tr.position + new Vector3(0, 0, -50);
                _realCollider.gameObject.layer = (int)type;
                _rb.isKinematic = true;
                break;
        }
    }

    /// <summary>
    /// Set as kinematic
    /// </summary>
    /// <param name="isKinematic">Is kinematic</param>
    /// <param name="isFake">Is fake</param>
    public void SetAsKinematic(bool isKinematic, bool isFake = false)
    {
        CheckCaches();
        // A fake call changes only IsKinematic, which AppendJoint and SetFreeze read, and leaves
        // the rigidbody as it is.
        if (!isFake)
        {
            _rb.isKinematic = isKinematic;
        }

        this.IsKinematic = isKinematic;
    }

    /// <summary>
    /// Set world position for ball
    /// </summary>
    /// <param name="pos">Position in world</param>
    public void SetPosition(Vector3 pos)
    {
        // Needs _tr already cached; unlike the overload below, it does not call CheckCaches.
        _tr.position = pos;
    }

    public void RefreshColors()
    {
        // The hit particle and its Waves child both take BallColor, so this has to run after any
        // change to BallColor.
        _hitParticle.startColor = BallColor;
        _hitParticle.gameObject.transform.FindChild("Waves").GetComponent<ParticleSystem>().startColor = BallColor;
    }

    public void OnJointChanged()
    {
    }

    /// <summary>
    /// Set position in another transform, ballsize, material and colors
    /// </summary>
    /// <param name="parent">Parent transform</param>
    /// <param name="pos">Position in world</param>
    /// <param name="ballSize">Ball size in px for sprite</param>
    /// <param name="material">Ball material</param>
    /// <param name="ballColor">Ball base color</param>
    /// <param name="shadowColor">Ball shadow color</param>
    public void SetPosition(Transform parent, Vector3 pos, int ballSize, Material material, Color ballColor, Color shadowColor, SpecState specState)
    {
        // State must be set before this call, since IsFromQueue is taken from it.
        CheckCaches();
        SetAsSelected(false);
        BallSize = ballSize;
        IsFromQueue = State == BallState.Queue;
        BallColor = ballColor;
        ShadowColor = shadowColor;

        _tr.SetParent(parent);
        // The joint circle reaches past the physical one: a size of 90 gives radii 45 and 50, a
        // margin of 5 units.
        _realCollider.radius = ballSize / 2f;

        _jointCollider.radius = ballSize / 1.8f;
        _sprite.sprite = BallContainer.Instanse.BallSprites[TypeId];

        // Colors reach the particles only after the fields are set; the special state is applied
        // last, once caches and sprite are in place.
        RefreshColors();
        SetPosition(pos);
        SetSpecState(specState);
    }

    /// <summary>
    /// Set euler for ball
    /// </summary>
    public void SetRotation(Quaternion rotation)
    {
        _tr.rotation = rotation;
    }
}
