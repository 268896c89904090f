using UnityEngine;

namespace HeathenEngineering.UX.Samples
{
    /// <summary>
    /// Sets the named boolean parameter of an Animator, e.g. from a toggle's bool event.
    /// </summary>
    public class ToggleSetAnimatorBoolean : MonoBehaviour
    {
        public Animator animator;
        public string booleanName;

        public void SetBoolean(bool value)
        {
            animator.SetBool(booleanName, value);
        }
    }
}
