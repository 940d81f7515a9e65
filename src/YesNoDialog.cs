using UnityEngine;

// A yes/no question box. Its two buttons call OnYes and OnNo; either hides it and drops every
// handler before raising its event, so a handler may show the dialog again with new handlers.
public class YesNoDialog : MonoBehaviour
{
    public delegate void EventHandler(object sender, System.EventArgs e);

    public event EventHandler Yes;
    public event EventHandler No;

    public GameObject Panel;
    public UILabel Message;
    public UILabel YesLabel;
    public UILabel NoLabel;

    private static YesNoDialog sInstance;
    public static YesNoDialog Get { get { return sInstance; } }

    void Awake()
    {
        sInstance = this;
        Panel.SetActive(false);
    }

    public void Show(string textId, string yesId, string noId)
    {
        DebugShow(TextManager.Get.RequestText(textId), TextManager.Get.RequestText(yesId), TextManager.Get.RequestText(noId));
    }

    public void DebugShow(string text, string yes, string no)
    {
        Message.text = text;
        YesLabel.text = yes;
        NoLabel.text = no;
        Panel.SetActive(true);
    }

    public void OnYes()
    {
        Answer(Yes);
    }

    public void OnNo()
    {
        Answer(No);
    }

    private void Answer(EventHandler handler)
    {
        Yes = null;
        No = null;
        Panel.SetActive(false);

        if (handler != null)
        {
            handler(this, System.EventArgs.Empty);
        }
    }
}
