/*
 * Power-up pickup that flies up or down at a random speed and, when it touches a racket, raises
 * that racket's speed and scale and then removes itself on the local instance and across the
 * network.
 */
using Cyvavik.Game.Arkanoid;
using Mirror;
using UnityEngine;
using Zenject;

public class Buff : NetworkBehaviour
{
    [Inject] private LevelController _levelController;

    /// <summary>
    /// Lower and upper bounds of the random launch speed, not a direction.
    /// </summary>
    public Vector2 _speed = new Vector2(1, 1);
    public float _racketSpeed = 1;
    public float _racketScale = 1;

    public float _ballSpeed = 1f;
    public float _ballDamage = 1f;


    [SerializeField] private Rigidbody2D _rigidbody2D;

    protected override void OnValidate()
    {
        base.OnValidate();
        _rigidbody2D = GetComponent<Rigidbody2D>();

    }
    void Start()
    {
        // Random.Range with integers excludes the upper bound, so the index is 0 or 1 and the buff
        // moves straight down or straight up.
        int[] directions = new int[] { -1, 1 };
        int direction = directions[Random.Range(0, directions.Length)];
        _rigidbody2D.velocity = new Vector2(0, direction) * Random.Range(_speed.x, _speed.y); 
    }
    private void OnTriggerEnter2D(Collider2D col)
    {
        // The test passes only when the collider's layer bit is inside the player mask: with layer
        // 8 set in the mask, ~mask clears bit 8 and the result is 0.
        if ((~LevelController._layerPlayer & (1 << col.gameObject.layer)) == 0)
        {
            var player = col.GetComponent<Racket>();
            // Speed is added while scale is multiplied: a racket at speed 150 and scale 1 with
            // values 1 and 1.5 becomes 151 and 1.5.
            player.Network_speed = player._speed + _racketSpeed;
            player.Network_scale = player._scale * _racketScale;
            Destroy(this.gameObject);
            NetworkServer.Destroy(this.gameObject);
        }
    }
}
