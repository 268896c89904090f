/*
 * Networked ball that launches at a random angle, bounces off rackets at an angle set by where it
 * hit, and damages blocks while speeding up on each block hit. Block hits lower Block.Lives, which
 * routes the damage through the block's server command.
 */
using Mirror;
using UnityEngine;

namespace Cyvavik.Game.Arkanoid
{
    public class Ball : NetworkBehaviour
    {
        [SerializeField] private Rigidbody2D _rigidbody2D;

        /// <summary>
        /// Range for the horizontal launch factor; with both bounds at 1 the ball always starts
        /// moving right.
        /// </summary>
        [SerializeField] public Vector2 _randomVelocityX = new Vector2(1, 1);
        [SerializeField] public Vector2 _randomVelocityY = new Vector2(-0.75f, 0.75f);

        [Space]
        [SerializeField, SyncVar]
        public int _damage = 1;

        [SerializeField, SyncVar]
        public float _speed = 100;
        public float Network_speed { get => _speed; set => _speed = value; }

        [SerializeField, SyncVar]
        public float _speedAdd = 1;

        void Start()
        {
            _rigidbody2D = GetComponent<Rigidbody2D>();
            // Both axes are random factors scaled by _speed, so with defaults the start velocity
            // is 100 across and between -75 and 75 vertically.
            _rigidbody2D.velocity = new Vector2(Random.Range(_randomVelocityX.x, _randomVelocityX.y), Random.Range(_randomVelocityY.x, _randomVelocityY.y)) * _speed;
        }

        void Update()
        {
            // When vertical speed is within ±1, an integer force of -1, 0 or 1 is added each
            // frame, since Random.Range(-1, 2) never returns 2.
            if (_rigidbody2D.velocity.y <= 1 && _rigidbody2D.velocity.y >= -1)
            {
                _rigidbody2D.AddForce(new Vector2(0, Random.Range(-1, 2)));
            }
        }

        float hitFactor(Vector2 ballPos, Vector2 racketPos, float racketWidth)
        {
            // Gives the ball's offset from the racket centre as a fraction of racket width: 0.5
            // right of centre on a racket 2 wide yields 0.25.
            return (ballPos.x - racketPos.x) / racketWidth;
        }

        void OnCollisionEnter2D(Collision2D col)
        {
            if ((~LevelController._layerPlayer & (1 << col.gameObject.layer)) == 0)
            {
                // The hit factor becomes the x part and the current vertical velocity the y part;
                // after normalizing, the ball leaves at exactly _speed whatever its speed was
                // before.
                var direction = new Vector2(hitFactor(transform.position, col.transform.position, col.collider.bounds.size.x), _rigidbody2D.velocity.y).normalized;
                _rigidbody2D.velocity = direction * _speed;
            }
            else if ((~LevelController._layerBlock & (1 << col.gameObject.layer)) == 0)
            {
                // Each block hit raises the speed used on the next racket bounce.
                Network_speed += _speedAdd;
                col.gameObject.GetComponent<Block>().Lives -= _damage;
            }
        }


    }
}
