using UnityEngine;

namespace MITETEC
{
    /// <summary>
    /// The player: steered along the road by the horizontal axis. Meeting a pair's center scores
    /// a point; meeting any other part of it ends the run.
    /// </summary>
    public class Character : MonoBehaviour
    {
        public float MoveSpeed = 1f;

        private bool IsBorned = false;

        /// <summary>
        ///  出生在战场上
        /// </summary>
        public void BornInBattle(Vector3 pos)
        {
            transform.position = pos;
            IsBorned = true;
        }

        // Update is called once per frame
        void Update()
        {
            if (Game.App.IsDone || !IsBorned || Game.App.IsPaused) return;

            // Kept within the span that pairs spawn across.
            Vector3 pos = transform.position;
            pos.x = Mathf.Clamp(pos.x + Input.GetAxis("Horizontal") * MoveSpeed * Time.deltaTime, -1.7f, 1.7f);
            transform.position = pos;
        }

        private void OnTriggerEnter(Collider other)
        {
            if (Game.App.IsDone || !IsBorned || Game.App.IsPaused) return;

            Monster monster = other.GetComponentInParent<Monster>();
            if (monster == null) return;

            monster.OnHit(other.gameObject);
            if (other.CompareTag("Center"))
            {
                Game.App.CurScore++;
            }
            else
            {
                Game.App.Done(false);
            }
        }
    }
}
