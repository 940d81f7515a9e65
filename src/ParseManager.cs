/*
 * Links a Facebook identity to a Parse user and to one "UserData" object that holds the player's
 * compressed save. Login first logs out, then tries to log in with the Facebook id as both
 * username and password. If that fails, it signs up a new user carrying the id and name fields. A
 * successful login requests the saved data and raises AuthenticationSucceeded; a failed signup
 * raises AuthenticationFailed. All Parse calls are asynchronous, so results reach the game only
 * through the static events, whose sender is typeof(ParseManager).
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Parse;
using System.Linq;

public class ParseManager 
{
    public delegate void EventHandlerUserData(object sender, UserDataEventArgs e);
    public delegate void EventHandler(object sender, EventArgs e);

    public static event EventHandlerUserData UserDataLoaded;

    public static event EventHandler AuthenticationSucceeded;
    public static event EventHandler AuthenticationFailed;
    public static event EventHandler UserLogout;
	
    public static bool IsAuthenticated()
    {
		// Authenticated means Parse holds a current user; the save and load methods return at once
		// without one.
		return ParseUser.CurrentUser != null;
    }
	
    public static void Login(FacebookUserData data)
    {
		ParseUser user = new ParseUser()
		{
			Username = data.Id,
			["password"] = data.Id,
			["firstName"] = data.FirstName,
			["lastName"] = data.LastName
		};
		
		if (!string.IsNullOrEmpty(data.Gender))
		{
			user["gender"] = data.Gender;
		}

		Debug.Log("Trying to login user (" + data.FirstName + " " + data.LastName + ")");
		
		// Always logout from Parse prior to login
		ParseUser.LogOut();
		
		// Try to login user with Facebook id
		ParseUser.LogInAsync(data.Id, data.Id).ContinueWith(t =>
		{
			if (t.IsFaulted || t.IsCanceled)
			{
				Debug.Log("Parse login failed, signing up user");
				
				// Any login failure, whatever its cause, leads to a signup attempt with the user
				// prepared above.
				SignUp(user);
			}
			else
			{
				// The data request is only started here; its result arrives later through
				// UserDataLoaded, after AuthenticationSucceeded has already been raised.
				Debug.Log("Parse login ok");
				
				// As soon as the user is logged in, request user data from parse (it will be applied on response)
				LoadUserDataFromParse();

				// Notify that the authentication succeeded
				OnAuthenticationSucceeded();
			}
		});
    }
	
	public static void Logout()
	{
		Debug.Log("Parse Logout");
		ParseUser.LogOut();
		OnUserLogout();
	}
	
	public static void SaveUserDataToParse()
	{
		if (!IsAuthenticated())
		{
			return;
		}
		
		ParseQuery<ParseObject> query = ParseObject.GetQuery("UserData").WhereEqualTo("user", ParseUser.CurrentUser);
		query.FindAsync().ContinueWith(t =>
		{
			if (t.IsFaulted || t.IsCanceled)
			{
				Debug.Log("Failed to find user data on Parse: " + t.Exception);
				return;
			}

            // A new object is saved only when the query finds no UserData for this user; otherwise
            // the first result is overwritten, so repeated saves update one record.
            ParseObject data = new ParseObject("UserData");

            // Reuse the player's existing user data object if there is one
            IEnumerable<ParseObject> results = t.Result as IEnumerable<ParseObject>;
			foreach (ParseObject obj in results)
			{
                Debug.Log("Found existing user data");
                data = obj as ParseObject;
                break;
			}
			
			// Save user data
			byte[] bytes = ChouchouData.Get.GetCompressedData();
			data["data"] = bytes;
			data["user"] = ParseUser.CurrentUser;
			data.SaveAsync().ContinueWith(t2 =>
			{
				if (t2.IsFaulted || t2.IsCanceled)
				{
					Debug.Log("Failed to save user data to Parse");
					foreach (Exception e in t2.Exception.InnerExceptions)
					{
						ParseException parseException = e as ParseException;
						Debug.Log("Error message " + e.Message);
						Debug.Log("Error code: " + (parseException != null ? parseException.Code.ToString() : "none"));
					}
				}
				else
				{
					Debug.Log("User data saved to Parse");
				}
			});
		});
	}
	
	public static void LoadUserDataFromParse()
	{
		if (!IsAuthenticated())
		{
			return;
		}
		
		Debug.Log("Loading user data from Parse");
		
		ParseQuery<ParseObject> query = ParseObject.GetQuery("UserData").WhereEqualTo("user", ParseUser.CurrentUser);
		query.FirstAsync().ContinueWith(t =>
		{
			if (t.IsFaulted || t.IsCanceled)
			{
				Debug.Log("Failed to load user data from Parse: " + t.Exception);
				return;
			}

			ParseObject result = t.Result;
			// The subscribers receive the raw compressed bytes; if the "data" field is not a byte
			// array, the event carries null.
			byte[] bytes = result["data"] as byte[];
			
			OnUserDataLoaded(bytes);
			
			Debug.Log("User data loaded from Parse");
		});
	}
	
	private static void OnUserDataLoaded(byte[] data)
	{
		if (UserDataLoaded != null)
		{
			UserDataLoaded(typeof(ParseManager), new UserDataEventArgs(data));
		}
	}
	
	private static void OnAuthenticationSucceeded()
	{
		if (AuthenticationSucceeded != null)
		{
			AuthenticationSucceeded(typeof(ParseManager), EventArgs.Empty);
		}
	}
	
	private static void OnAuthenticationFailed()
	{
		if (AuthenticationFailed != null)
		{
			AuthenticationFailed(typeof(ParseManager), EventArgs.Empty);
		}
	}
	
	private static void OnUserLogout()
	{
		if (UserLogout != null)
		{
			UserLogout(typeof(ParseManager), EventArgs.Empty);
		}
	}

	private static void SignUp(ParseUser user)
	{
		user.SignUpAsync().ContinueWith(t =>
		{
			if (t.IsFaulted || t.IsCanceled)
			{
				Debug.Log("Parse signup failed");
				// A failed Parse task reports an AggregateException, so each inner exception is
				// logged, with its error code when it is a ParseException.
				foreach (Exception e in t.Exception.InnerExceptions)
				{
					ParseException parseException = e as ParseException;
					Debug.Log("Error message " + e.Message);
					Debug.Log("Error code: " + (parseException != null ? parseException.Code.ToString() : "none"));
				}
				
				OnAuthenticationFailed();
			}
			else
			{
				Debug.Log("Parse signup ok");

                // Notify that the authentication succeeded
                OnAuthenticationSucceeded();
			}
		});
	}
}
