// Stand-in for the Unity engine: Animator (keeps the last trigger set on it; nothing is animated).
namespace UnityEngine
{
    public class Animator : Behaviour
    {
        string m_Trigger;

        public void SetTrigger(string name) => m_Trigger = name;
    }
}
