/*
 * Resolves sprite names to Sprite assets held in an inspector list, through one lazily spawned
 * shared instance. Found sprites are cached in a dictionary so later lookups skip the linear
 * search.
 */
namespace MITETEC
{
    using System.Collections.Generic;
    using UnityEngine;

    public class SpritePool : MonoBehaviour
    {
        private static SpritePool m_SpriteMgr;

        public List<Sprite> Sprites = new List<Sprite>();
        private Dictionary<string, Sprite> m_spritemap = new Dictionary<string, Sprite>();

        public static Sprite Get(string id)
        {
            if (m_SpriteMgr == null)
            {
                // The first call spawns the pool through Game.App; later calls reuse the stored
                // instance.
                m_SpriteMgr = Game.App.Spawn<SpritePool>("spritepool", false);
            }
            return m_SpriteMgr.Find(id);
        }

        public Sprite Find(string id)
        {
            if (!m_spritemap.ContainsKey(id))
            {
                // Misses are not cached, so an unknown id is searched linearly on each call and
                // yields null.
                Sprite sprite = Sprites.Find(s => s.name == id);
                if (sprite != null)
                {
                    m_spritemap.Add(id, sprite);
                }
                return sprite;
            }
            return m_spritemap[id];
        }
    }
}
