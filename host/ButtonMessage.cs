using UnityEngine;

namespace Host
{
    /// <summary>
    /// NGUI's UIButtonMessage as a scene sets it up: a click on the button object calls
    /// functionName on target.
    /// </summary>
    public class ButtonMessage : MonoBehaviour
    {
        public GameObject target;
        public string functionName;

        private void OnClick()
        {
            target.SendMessage(functionName);
        }
    }
}
