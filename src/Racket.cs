using Mirror;
using UnityEngine;

/// <summary>
/// Networked paddle whose owning client sends horizontal input to the server every physics step,
/// where it is clamped and applied as velocity. Its scale is synchronized and applied to the
/// transform.
/// </summary>
public class Racket : NetworkBehaviour
{
    private Rigidbody2D _rigidbody2D;

    [Header("Scale")]
    [SerializeField, SyncVar(hook = nameof(ChangeScale))]
    public float _scale = 1;
    public float Network_scale
    {
        get => _scale;
        set
        {
            float oldValue = _scale;
            _scale = value;
            // The setter stores the value and calls ChangeScale directly, so the transform updates
            // where the property is set; other peers apply it through the SyncVar hook.
            ChangeScale(oldValue, value);
        }
    }

    [Space]
    [Header("Speed")]
    [SerializeField, SyncVar]
    public float _speed = 150f;
    public float Network_speed { get => _speed; set => _speed = value; }

    private void ChangeScale(float oldValue, float newValue)
    {
        // Reads _scale rather than newValue; both are equal by the time this runs.
        transform.localScale = Vector3.one * _scale;
    }

    void Start()
    {
        _rigidbody2D = GetComponent<Rigidbody2D>();
    }
    void FixedUpdate()
    {
        if (isOwned)
        {
            if (Input.GetKey(KeyCode.LeftShift))
            {
                // Holding LeftShift sends full speed; otherwise half, so with 150 the request is
                // 75.
                CmdMove(Input.GetAxisRaw("Horizontal"), _speed);
            }
            else
            {
                CmdMove(Input.GetAxisRaw("Horizontal"), _speed / 2);
            }
        }

    }
    [Command]
    void CmdMove(float vector, float speed) => SendMove(Mathf.Clamp(vector, -1f, 1f), Mathf.Clamp(speed, 0f, _speed));
    private void SendMove(float vector, float speed) => _rigidbody2D.velocity = Vector2.right * vector * speed;
}
