/*
 * Plays frame-by-frame sprite animations on the attached SpriteRenderer, fetching each frame from
 * SpritePool by a key built from Model, state name and frame index. Every Update call that is not
 * paused advances one frame: idle0 and run0 loop, while the other states play once and then fall
 * back to idle0. All state switches that go through CurState restart at frame zero and notify
 * OnStateChange.
 */
namespace MITETEC
{
    using System;
    using UnityEngine;

    public class SpriteAnimator: MonoBehaviour
    {
        /// <summary>
        /// Invoked with (previous, new) only when the state really changes; assigning the current
        /// state again raises nothing.
        /// </summary>
        public System.Action<State, State> OnStateChange;
        /// <summary>
        /// Frame count per state, indexed by the State value; a count of zero makes Render skip
        /// that state entirely.
        /// </summary>
        public int[] FrameCout = new int[] { 1, 1, 1 };       
        public string Model;
        public float Duration;

        private SpriteRenderer m_render;
        private State m_curstate;
        private int m_curframe;
        private float interval;
        public enum State
        {
            idle0,
            run0,
            hit0,
            hitdown0,
            hitdown1,
            attack0,
            max
        }
        #region
        public State CurState
        {
            get { return m_curstate; }

            set
            {
                State prestate = m_curstate;
                if (m_curstate != value)
                {
                    // Resetting only on a real change lets re-assigning the same state continue
                    // its current cycle.
                    m_curframe = 0;                    
                }
                m_curstate = value;
                if (OnStateChange != null && prestate!=value)
                {
                    OnStateChange(prestate, value);
                }               
            }
        }
        #endregion
        void Start()
        {
            m_render = GetComponent<SpriteRenderer>();       
            // An empty Model falls back to the GameObject's name, which then prefixes every sprite
            // key.
            if (Model.Length == 0)
            {
                Model = name;
            }            
            // Going through the property raises OnStateChange from the default idle0 to run0.
            CurState = State.run0;            
        }

        void Update()
        {      
            // While the game is done or time is frozen, no frame is drawn and the frame index
            // holds.
            if (Game.App.IsDone||Time.timeScale==0) return;
            Render();            
        }

        private void Render()
        {
            if (FrameCout[(int)m_curstate] == 0) return;            
            Sprite sprite = null;            
            if (IsLoop(m_curstate))
            {
                sprite = GetFrame(m_curstate.ToString(), m_curframe);
                // With 4 frames the index runs 0,1,2,3,0, and so on.
                m_curframe = (m_curframe + 1) % FrameCout[(int)m_curstate];
            }
            else
            {
                // After a one-shot state has drawn all frames, e.g. index 3 of 3, this call
                // switches to idle0 and draws nothing.
                if (m_curframe >= FrameCout[(int)m_curstate])
                {
                    CurState = State.idle0;
                    return;
                }
                sprite = GetFrame(m_curstate.ToString(), m_curframe);
                m_curframe++;            
            }          
            // A missing sprite leaves the previous one showing while the frame index still
            // advances.
            if (sprite != null)
            {
                m_render.sprite = sprite;                    
            }
        }  

        private Sprite GetFrame(string state,int fid)
        {
            // Frame 7 of hit0 for model X gives the key X@hit0_00007.
            return SpritePool.Get(Model + "@" + state + "_" + string.Format("{0:D5}",fid));
        }

        private bool IsLoop(State state)
        {
            return (state == State.idle0|| state == State.run0);
        }

        public void Reset()
        {
            // Writes the field directly, so the frame index is kept and OnStateChange is not
            // raised.
            m_curstate = State.idle0;
        }     
    }
}
