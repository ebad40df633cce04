using UnityEngine;
using UnityEngine.UI;

namespace MyClasses
{
    /// <summary>
    /// A UI button with a label: text, grey look, interactable state and visibility in one place.
    /// </summary>
    [RequireComponent(typeof(Button), typeof(Image))]
    public class MyUGUIButton : MonoBehaviour
    {
        //--------------------------------------------------------------------------------
        // Variables
        //--------------------------------------------------------------------------------
        [SerializeField]
        private Text mLabel;
        [SerializeField]
        private Image mImage;

        //--------------------------------------------------------------------------------
        // Interfaces
        //--------------------------------------------------------------------------------
        public void SetText(string text)
        {
            mLabel.text = text;
        }
        /// <summary>
        /// Grey draws the button with the shared grey-scale material; otherwise its own material.
        /// </summary>
        public void SetGray(bool isGray)
        {
            mImage.material = isGray ? MyAssetManager.Get2DGrayScale() : null;
        }
        public void SetEnable(bool isEnable)
        {
            GetComponent<Button>().interactable = isEnable;
        }
        public void SetActive(bool isActive)
        {
            gameObject.SetActive(isActive);
        }
    }
}
