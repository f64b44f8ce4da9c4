/*
 * Every 700 ms, shows the translated connection text padded with one to four dots on each side,
 * until SetAsConnected hides it.
 */
using Assets.Game.Machines.Base;
using Assets.Game.Tools;
using TMPro;
using UnityEngine;

namespace Assets.Game.Machines
{
    public class ConnectionMachine : MachineBase
    {
        private int _dotCount;
        private TextMeshProUGUI _dotText;

        public ConnectionMachine(TextMeshProUGUI dotText) : base(700)
        {
           _dotText = dotText;
            _dotCount = 0;
        }
        
        protected override void OnUpdate()
        {
            if (!_dotText.enabled)
            {
                _dotText.enabled = true;
            }

            // _dotCount runs from 0 to 3, so the padding goes from one dot up to four and then
            // starts over.
            string dots = new string('.', _dotCount + 1);

            _dotText.text = dots + TranslateHelper.GetTextValue("Menu_Conn") + dots;

            _dotCount += 1;
            if(_dotCount > 3)
            {
                _dotCount = 0;
            }
        }

        /// <summary>
        /// If the machine is still being updated, its next step shows the text again.
        /// </summary>
        public void SetAsConnected()
        {
            _dotText.enabled = false;
        }
    }
}
