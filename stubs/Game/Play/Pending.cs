// Stand-in for Unity's Animator and UI Toggle (held here until helper U's files have them).
using UnityEngine;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly System.Collections.Generic.Dictionary<int, bool> m_bools = new System.Collections.Generic.Dictionary<int, bool>();

        public bool GetBool(int id)
        {
            return m_bools.TryGetValue(id, out bool value) && value;
        }

        public void SetBool(int id, bool value)
        {
            m_bools[id] = value;
        }
    }
}

namespace UnityEngine.UI
{
    public class Toggle : MonoBehaviour
    {
        public bool isOn;
    }
}
