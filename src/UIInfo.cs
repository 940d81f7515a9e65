/*
 * Keeps a label showing the saved gold, HP or level, and rewrites its text only when the chosen
 * value changes.
 */
using UnityEngine;

public class UIInfo : MonoBehaviour
{
    public enum LabelType
    {
        Gold = 0,
        HP,
        Level
    }

    public LabelType Type;

    private UILabel mText;

    /// <summary>
    /// -1 means no value has been shown yet, so the next Update writes the text for any
    /// non-negative value.
    /// </summary>
    private int mPreviousValue = -1;

    private void Awake()
    {
        mText = GetComponent<UILabel>();
    }

    private void OnEnable()
    {
        // Reset on enable and updated at once, so a label re-enabled after values changed while it
        // was inactive shows the current value without waiting a frame.
        mPreviousValue = -1;
        Update();
    }

    private void Update()
    {
        switch (Type)
        {
            case LabelType.Gold:
            if (mPreviousValue != ChouchouData.Get.Data.Gold)
            {
                mPreviousValue = ChouchouData.Get.Data.Gold;
                mText.text = ChouchouData.Get.Data.Gold.ToString();
            }
            break;

            case LabelType.HP:
            if (mPreviousValue != ChouchouData.Get.Data.HP)
            {
                mPreviousValue = ChouchouData.Get.Data.HP;
                mText.text = ChouchouData.Get.Data.HP.ToString();
            }
            break;

            case LabelType.Level:
            if (mPreviousValue != ChouchouData.Get.Data.Level)
            {
                mPreviousValue = ChouchouData.Get.Data.Level;
                mText.text = ChouchouData.Get.Data.Level.ToString();
            }
            break;
            
            default:
            break;
        }
    }
}
