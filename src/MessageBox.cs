/*
 * Shows one on-screen dialog with a localized message and an optional character portrait, pointer
 * and voice sound, reached through the static Get property. Show fills in the text and icon and
 * then activates the object. ShowTimed does the same, but it also disables the box collider and
 * schedules Hide after a fixed delay; Hide turns the collider back on. When hide-on-click is set,
 * OnClickCloseButton hides the box and then raises the Close event. Awake must run before any Show
 * call, because it registers the instance, caches the collider and starts the box hidden.
 */
using System.Collections.Generic;
using UnityEngine;

public class MessageBox : MonoBehaviour
{
    public delegate void EventHandler(object sender, System.EventArgs e);

    /// <summary>
    /// Raised only after an accepted close-button click, once the box is already hidden; timed
    /// hides do not raise it.
    /// </summary>
    public event EventHandler Close;

    /// <summary>
    /// Indexed by icon value minus one; Chouchou uses no texture, so PaoPao (2) reads Textures[1].
    /// </summary>
    public List<Texture2D> Textures;

    public UILabel Message;

    public UITexture Sticker;

    public UISprite Arrow;

    public GameObject CloseButton;

    private static MessageBox sInstance;

    private static float TIMED_MESSAGE_DURATION = 2.0f;

    /// <summary>
    /// Seconds that must pass since the last accepted click, or since Show, before a close click
    /// counts.
    /// </summary>
    private static float MINIMUM_CLICK_TIME_PASS = 0.4f;

    private bool mHideOnClick;

    private float mLastClick;

    private BoxCollider mCollider;

    public enum Icon
    {
        None = 0,
        Chouchou,
        PaoPao,
        KingBling,
        Rat,
        RatBoss,
        Chat,
        RabbitSoldier,
        RabbitArcher,
        ShaoLu,
        ShaoLuNice,
        ShaoLuDaughter
    }

    public static MessageBox Get
    {
        get { return sInstance; }
    }

    private void Awake()
    {
        sInstance = this;
        gameObject.SetActive(false);
        mCollider = GetComponent<BoxCollider>();
    }

    public void ShowTimed(string textID, Icon icon = Icon.None, bool hideOnClick = false, params object[] textIdParams)
    {
        // The collider is disabled so the box takes no clicks while the timer runs; Hide
        // re-enables it.
        mCollider.enabled = false;
        Show(textID, icon, hideOnClick, false, textIdParams);
        // Scheduled after Show because Show cancels any pending Hide.
        Invoke("Hide", TIMED_MESSAGE_DURATION);
    }

    public void Show(string textID, Icon icon = Icon.None, bool hideOnClick = false, bool invertIcon = false, params object[] textIdParams)
    {
        // Cancels a Hide still pending from an earlier ShowTimed, so it cannot close this new
        // message early.
        CancelInvoke("Hide");
        CloseButton.SetActive(hideOnClick);
        // Starts the debounce window, so a close click within 0.4 seconds of showing is ignored.
        mLastClick = Time.time;
        mHideOnClick = hideOnClick;
        // The localized text is formatted with the extra arguments and wrapped in NGUI color tags
        // that make it black.
        Message.text = "[000000]" + string.Format(TextManager.Get.RequestText(textID), textIdParams) + "[-]";

        if (icon != Icon.None)
        {
            Arrow.enabled = true;
            if (icon == Icon.Chouchou)
            {
                Arrow.flip = UIBasicSprite.Flip.Horizontally;
                Sticker.enabled = false;
            }
            else
            {
                Arrow.flip = UIBasicSprite.Flip.Nothing;
                Sticker.enabled = true;
                Sticker.mainTexture = Textures[(int)icon - 1];
            }

            // Puts the sticker and arrow on the left, or mirrored on the right when invertIcon is
            // set.
            InvertIcon(invertIcon);
            PlaySimlish(icon);
        }
        else
        {
            Arrow.enabled = false;
            Sticker.enabled = false;
        }

        gameObject.SetActive(true);
    }

    public void Hide()
    {
        // Moves the box back to the origin in x and y and keeps its depth.
        Get.transform.localPosition = new Vector3(0f, 0f, transform.localPosition.z);
        mCollider.enabled = true;
        Message.text = string.Empty;
        gameObject.SetActive(false);
    }

    public bool IsVisible()
    {
        return gameObject.activeSelf;
    }

    public void OnClickCloseButton()
    {
        if (Game.Get != null && Game.Get.GamePaused)
        {
            return;
        }

        // A click counts only when the box was shown with hide-on-click and loading has finished.
        if (mHideOnClick && Loading.Get.IsLoadingDone)
        {
            if (Time.time - mLastClick < MINIMUM_CLICK_TIME_PASS)
            {
                return;
            }

            mLastClick = Time.time;
            Sound.Get.Play("GUI_Click");
            // Cleared before hiding, so further clicks do nothing until the next Show; Close is
            // raised only after the box is hidden.
            mHideOnClick = false;
            Hide();
            OnClose();
        }
    }

    private void OnClose()
    {
        if (Close != null)
        {
            Close(this, System.EventArgs.Empty);
        }
    }

    private void PlaySimlish(Icon icon)
    {
        switch (icon)
        {
            case Icon.Chouchou:
            Sound.Get.Play("SFX_Chouchou_Attack");
            break;

            case Icon.PaoPao:
            Sound.Get.Play("SFX_Simlish_Paopao_Short");
            break;

            case Icon.KingBling:
            Sound.Get.Play("SFX_Simlish_KingBling_Short");
            break;

            case Icon.Rat:
            Sound.Get.Play("SFX_Simlish_RatsSmall_Short");
            break;

            case Icon.RatBoss:
            Sound.Get.Play("SFX_Simlish_RatsBig_Short");
            break;

            case Icon.Chat:
            Sound.Get.Play("SFX_Simlish_Cat_Short");
            break;

            case Icon.RabbitSoldier:
            case Icon.RabbitArcher:
            Sound.Get.Play("SFX_Rabbit_Simlish");
            break;

            case Icon.ShaoLu:
            Sound.Get.Play("SFX_ShaoLu_Simlish_Angry");
            break;

            case Icon.ShaoLuNice:
            Sound.Get.Play("SFX_ShaoLu_Simlish_Nice");
            break;

            case Icon.ShaoLuDaughter:
            Sound.Get.Play("SFX_ShaoLu_Simlish_Nice");
            break;

            default:
            break;
        }
    }

    /// <summary>
    /// Takes the absolute x of both parts, so the result does not depend on which side they were
    /// on. Not inverted puts them at negative x, unflipped; inverted puts them at positive x,
    /// flipped horizontally. For example, an x of 120 or -120 becomes -120 when not inverted.
    /// </summary>
    private void InvertIcon(bool invertIcon)
    {
        Vector3 stickerPos = Sticker.transform.localPosition;
        Vector3 arrowPos = Arrow.transform.localPosition;

        stickerPos.x = Mathf.Abs(stickerPos.x);
        arrowPos.x = Mathf.Abs(arrowPos.x);

        if (!invertIcon)
        {
            Sticker.flip = UIBasicSprite.Flip.Nothing;
            Arrow.flip = UIBasicSprite.Flip.Nothing;

            stickerPos.x = -stickerPos.x;
            arrowPos.x = -arrowPos.x;
        }
        else
        {
            Sticker.flip = UIBasicSprite.Flip.Horizontally;
            Arrow.flip = UIBasicSprite.Flip.Horizontally;
        }

        Sticker.transform.localPosition = stickerPos;
        Arrow.transform.localPosition = arrowPos;
    }
}
