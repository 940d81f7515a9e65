/*
 * Runs a one-time rating prompt through the shared yes/no dialog. When the review tutorial is
 * unseen and the last won level is above 13, it disables menu buttons and asks whether the player
 * likes the game. A yes leads to a store review prompt and a no leads to a contact prompt. Each
 * step subscribes its own Yes/No handlers, and each handler unsubscribes its pair before acting,
 * so only the current step reacts. The final handlers all re-enable the menu buttons.
 */
using UnityEngine;

public class ReviewManager : MonoBehaviour
{
	static ReviewManager mInstance;
	static string CONTACT_EMAIL = "contact@studio.example";
	
	public static ReviewManager Get
	{
		get
		{
			return mInstance;
		}
	}
	
	void Awake()
	{
		// A second instance destroys its own game object, so the first one stays the singleton
		// across scene loads.
		if (mInstance != null && mInstance != this)
		{
			DestroyImmediate(this.gameObject, true);
			return;
		}
		DontDestroyOnLoad(this);
		mInstance = this;
	}

	public void CheckIfAskForReview()
	{
        // The prompt appears at most once, because ShowDoYouLikeDialog marks the review tutorial
        // as seen.
        if (!ChouchouData.Get.HasSeenTutorial(TutorialManager.Tutorial.REVIEW) && ChouchouData.Get.LastLevelWon() > 13)
		{   
            MenuManager.Get.EnableButtons(false);
		    ShowDoYouLikeDialog();
        }
	}
	
	public void ShowReviewDialog()
	{
		YesNoDialog.Get.Yes += HandleReview;
        YesNoDialog.Get.No += HandleCancelReview;
        YesNoDialog.Get.Show("REVIEW_GIVE_ME_5", "REVIEW_5_STARS", "REVIEW_CANCEL");
	}
	
	public void ShowContactDialog()
	{
		YesNoDialog.Get.Yes += HandleWrite;
        YesNoDialog.Get.No += HandleCancelWrite;
        YesNoDialog.Get.Show("REVIEW_CONTACT", "REVIEW_WRITE", "REVIEW_CANCEL");
    }

	void ShowDoYouLikeDialog ()
	{
        // Marked seen before the dialog is shown, so the question is not repeated whatever the
        // answer.
        ChouchouData.Get.SetTutorialSeen(TutorialManager.Tutorial.REVIEW);

        YesNoDialog.Get.Yes += HandleYesIlike;
        YesNoDialog.Get.No += HandleNoIDontLike;
        YesNoDialog.Get.Show("REVIEW_DO_YOU_LIKE", "REVIEW_YES", "REVIEW_NO");
    }
	
    void HandleNoIDontLike(object sender, System.EventArgs e)
    {
        // The handlers are swapped before Show, so the next button press reaches the contact
        // handlers and not this step's.
        YesNoDialog.Get.Yes -= HandleYesIlike;
        YesNoDialog.Get.No -= HandleNoIDontLike;
        YesNoDialog.Get.Yes += HandleWrite;
        YesNoDialog.Get.No += HandleCancelWrite;
        YesNoDialog.Get.Show("REVIEW_OHHH", "REVIEW_WRITE", "REVIEW_CANCEL");
    }

	void HandleYesIlike (object sender, System.EventArgs e)
	{
        YesNoDialog.Get.Yes -= HandleYesIlike;
        YesNoDialog.Get.No -= HandleNoIDontLike;
        ShowReviewDialog();
    }

    void HandleWrite (object sender, System.EventArgs e)
    {
        YesNoDialog.Get.Yes -= HandleWrite;
        YesNoDialog.Get.No -= HandleCancelWrite;
        // Opens a mail link to the contact address with empty subject and body parameters.
        Application.OpenURL("mailto:" + CONTACT_EMAIL + "?subject =&body =");
        MenuManager.Get.EnableButtons(true);
    }

    void HandleCancelWrite (object sender, System.EventArgs e)
    {
        YesNoDialog.Get.Yes -= HandleWrite;
        YesNoDialog.Get.No -= HandleCancelWrite;
        MenuManager.Get.EnableButtons(true);
    }

    void HandleReview(object sender, System.EventArgs e)
    {
        YesNoDialog.Get.Yes -= HandleReview;
        YesNoDialog.Get.No -= HandleCancelReview;
        Application.OpenURL("market://details?id=YOUR_APP_ID");
        MenuManager.Get.EnableButtons(true);
    }

    void HandleCancelReview (object sender, System.EventArgs e)
    {
        YesNoDialog.Get.Yes -= HandleReview;
        YesNoDialog.Get.No -= HandleCancelReview;
        MenuManager.Get.EnableButtons(true);
    }
}
