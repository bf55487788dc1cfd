/*
 * Rebinds one Controls setting: clicking a button makes it listen, and the next key pressed is
 * saved as that setting's key. The static _inselect field is shared by every button, so at most
 * one listens at a time, and clicking another button first restores the previous one's label.
 */
using Assets.Code.Generic;
using Assets.Code.UI.Settings;
using UnityEngine;

namespace Assets.Code.GameLogic.UI.Settings
{
    public class ControlKeySelectButton : MonoBehaviour
    {
        /// <summary>
        /// The listening button, or null when none is listening.
        /// </summary>
        private static ControlKeySelectButton _inselect;

        public int Value { get { return Controls.Instance.Get(_setting); } set { Controls.Instance.Set(_setting, (KeyCode)value); } }

        public tk2dTextMesh Label;
        private tk2dUIItem Item;
        private Coroutine _current;
        [SerializeField] private Controls.Setting _setting;

        private void OnEnable()
        {
            // Shows the current binding whenever the button is enabled.
            Deselect();
            GetComponent<tk2dUIItem>().OnClick += Click;
        }

        private void OnDisable()
        {
            GetComponent<tk2dUIItem>().OnClick -= Click;
        }

        private void Click()
        {
            if (_inselect != null)
            {
                _inselect.Deselect();
            }

            // Clicking the button that is already listening cancels it instead of selecting it
            // again.
            if (_inselect != this)
            {
                Select();
            }
            else
            {
                _inselect = null;
            }
        }

        private void Update()
        {
            if (_inselect != this)
            {
                return;
            }

            // Checks every KeyCode each frame; the first one pressed, in enum order, becomes the
            // binding.
            foreach (KeyCode key in System.Enum.GetValues(typeof(KeyCode)))
            {
                if (Input.GetKeyDown(key))
                {
                    Value = (int)key;
                    Deselect();
                    _inselect = null;
                    return;
                }
            }
        }

        private void Select()
        {
            _inselect = this;
            Label.text = "*press key*";
        }

        private void Deselect()
        {
            Label.text = string.Empty + (KeyCode)Value;
        }
    }
}
