/*
 * Runs a pooled monster made of a left and a right sprite half. Setup spawns both halves and must
 * run before BornInBattle, Update or OnHit, which all use their animators. After BornInBattle the
 * monster walks backward while in run0. A hit disables its colliders and picks a reaction state
 * from the hit object's tag. After a Center hit, both halves leave hitdown0 and each calls Die,
 * and the second call releases the monster. OnEnable and OnDisable reset state so a released
 * instance can be reused.
 */
using UnityEngine;

namespace MITETEC
{
    public class Monster : MonoBehaviour
    {
        public float MoveSpeed = 1f;

        private bool IsBorned = false;
        protected SpriteAnimator m_left_animator;
        protected SpriteAnimator m_right_animator;
        private Animator m_animator;
        private Collider[] m_colliders;
        /// <summary>
        /// One count per sprite half, so the release happens only after both halves have left
        /// hitdown0.
        /// </summary>
        private int m_deathcount = 2;

        private void Awake()
        {
            m_animator = GetComponent<Animator>();
            m_colliders = GetComponentsInChildren<Collider>();
        }

        /// <summary>
        ///  出生在战场上
        /// </summary>
        public void BornInBattle(Vector3 pos)
        {
            transform.position = pos;
            IsBorned = true;
            m_left_animator.CurState = m_right_animator.CurState = SpriteAnimator.State.run0;
        }

        /// <summary>
        ///  设置引用的模型资源
        /// </summary>
        public void Setup(string left, string right)
        {
            GameObject lgo = Game.App.Spawn(left, true, true);
            m_left_animator = lgo.GetComponentInChildren<SpriteAnimator>();
            GameObject rgo = Game.App.Spawn(right, true, true);
            m_right_animator = rgo.GetComponentInChildren<SpriteAnimator>();
            lgo.transform.SetParent(transform.Find("left"));
            rgo.transform.SetParent(transform.Find("right"));
            rgo.transform.localPosition = lgo.transform.localPosition = Vector3.zero;
            rgo.transform.localEulerAngles = lgo.transform.localEulerAngles = Vector3.zero;

            // 事件注册
            m_left_animator.OnStateChange = m_right_animator.OnStateChange = OnStateChange;

        }

        private void OnEnable()
        {
            // The Animator stays off until a Center hit turns it on.
            m_animator.enabled = false;
            IsBorned = false;
            m_deathcount = 2;
        }

        private void OnDisable()
        {
            // Turns back on the colliders that OnHit switched off, so a reused instance can be hit
            // again.
            foreach (var col in m_colliders)
            {
                col.enabled = true;
            }
            Transform tf_left = transform.Find("left");
            Transform tf_right = transform.Find("right");

            tf_left.localPosition = tf_right.localPosition = Vector3.zero;
            tf_left.localEulerAngles = Vector3.zero;
            // The right half goes back to its own fixed rotation, not to zero like the left half.
            tf_right.localEulerAngles = new Vector3(350, 0, 180);
        }

        // Update is called once per frame
        void Update()
        {
            if (Game.App.IsDone || !IsBorned || Game.App.IsPaused) return;

            // 持续移动
            // 怪物移动时
            if (m_left_animator.CurState == SpriteAnimator.State.run0)
            {
                // The step is scaled by deltaTime, so the monster moves MoveSpeed units per second
                // along its local back axis.
                transform.Translate(Vector3.back * Time.deltaTime * MoveSpeed);
            }
        }

        public void OnHit(GameObject go)
        {
            foreach (var col in m_colliders)
            {
                col.enabled = false;
            }
            if (go.CompareTag("Center"))
            {
                m_left_animator.CurState = m_right_animator.CurState = SpriteAnimator.State.hitdown0;
                m_animator.enabled = true;
            }
            else if (go.CompareTag("InnerSide"))
            {
                m_left_animator.CurState = m_right_animator.CurState = SpriteAnimator.State.hit0;
            }
            else
            {
                // Any other tag leaves the monster in idle0, which stops it moving but keeps its
                // colliders off.
                m_left_animator.CurState = m_right_animator.CurState = SpriteAnimator.State.idle0;
            }
        }

        private void OnStateChange(SpriteAnimator.State from, SpriteAnimator.State to)
        {
            if (from == SpriteAnimator.State.hitdown0)
            {
                Die();
            }
        }

        /// <summary>
        /// 怪物死亡
        /// </summary>
        private void Die()
        {
            m_deathcount--;
            // The check is for exactly zero, so a third call past zero does not release the
            // monster again.
            if (m_deathcount == 0)
            {
                Game.App.ReleaseMonster(this);
            }
        }
    }

}
