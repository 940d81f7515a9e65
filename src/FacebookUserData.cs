/*
 * Holds profile fields read from a key-value dictionary. Each field is set by ToString only when
 * its key is present and otherwise stays null. PhotoUrl builds the public picture address from Id.
 */
using System.Collections.Generic;
using Prime31;

public class FacebookUserData
{
	public string Id;

	public string Name;

	public string FirstName;

	public string LastName;

	public string Gender;

	public string PhotoUrl
	{
		get
		{
			return string.Format("http://graph.facebook.com/{0}/picture", Id);
		}
	}

	public FacebookUserData()
	{
	}

	public FacebookUserData(Dictionary<string, object> hashTable)
	{
		// Logs the whole dictionary before parsing it.
		Prime31.Utils.logObject(hashTable);
		if (hashTable.ContainsKey("id"))
		{
			Id = hashTable["id"].ToString();
		}
		if (hashTable.ContainsKey("name"))
		{
			Name = hashTable["name"].ToString();
		}
		if (hashTable.ContainsKey("first_name"))
		{
			FirstName = hashTable["first_name"].ToString();
		}
		if (hashTable.ContainsKey("last_name"))
		{
			LastName = hashTable["last_name"].ToString();
		}
		if (hashTable.ContainsKey("gender"))
		{
			Gender = hashTable["gender"].ToString();
		}
	}
}
