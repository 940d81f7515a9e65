/*
 * Hides the button while XP is below what the next level needs. It checks at Start and on every
 * enable, the latter only once ChouchouData.Get exists.
 */
using UnityEngine;

public class LevelUpButton : MonoBehaviour 
{
    void Start()
    {
        if (ChouchouData.Get.Data.XP < Experience.GetExperienceForLevel(ChouchouData.Get.Data.Level + 1))
            gameObject.SetActive(false);
    }

    void OnEnable()
    {
        if(ChouchouData.Get)
        {
            if (ChouchouData.Get.Data.XP < Experience.GetExperienceForLevel(ChouchouData.Get.Data.Level + 1))
                gameObject.SetActive(false);
        }
    }
}
