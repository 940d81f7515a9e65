/*
 * Stores profile fields, a follow-up object and a prologue flag; it defines no behaviour.
 */
using UnityEngine;

public class Login : MonoBehaviour
{
    public string FacebookId;
    public string FirstName;
    public string LastName;
    public string Gender;

    public GameObject NextGameObjectToShow;
    public bool HideDuringPrologue;

    bool mStarted;
    bool mEnabled;
}
