/*
 * Keeps a count of each token, keyed by token id and saved to ObscuredPrefs, through static
 * methods that all go through Singleton. Awake sets Singleton and loads the counts at once, so the
 * other methods work after that. Each change is written to the prefs straight away. GetRandomToken
 * picks prize tokens using the player's car collection for car and car skin types, and uses the
 * active tokens of the requested type otherwise.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class TokenManager : MonoBehaviour
{
	public static TokenManager Singleton { get; private set; }
	public List<Token> tokenDataList = new List<Token>();
	private Dictionary<string, int> tokenCollection = new Dictionary<string, int>();

	private void Awake()
	{
		Singleton = this;
		LoadTokens();
	}

	public static void LoadTokens()
	{
		// Every token in tokenDataList gets an entry, starting at 0 if it has no saved value. A
		// duplicate id makes Dictionary.Add throw.
		Singleton.tokenCollection.Clear();
		
		foreach (var tokenData in Singleton.tokenDataList)
		{
			if (ObscuredPrefs.HasKey(tokenData.id))
			{
				var tokenAmount = ObscuredPrefs.GetInt(tokenData.id);
				Singleton.tokenCollection.Add(tokenData.id, tokenAmount);
			}
			else
			{
				ObscuredPrefs.SetInt(tokenData.id, 0);
				Singleton.tokenCollection.Add(tokenData.id, 0);
			}
		}
		ObscuredPrefs.Save();
	}

	public static void SaveTokens()
	{		
		// Writes every count back; this is only needed if the dictionary was changed without going
		// through the methods below.
		foreach (var tokenData in Singleton.tokenCollection.Keys)
		{
			var tokenAmount = Singleton.tokenCollection[tokenData];
			ObscuredPrefs.SetInt(tokenData, tokenAmount);
		}
		ObscuredPrefs.Save();
	}

	public static int GetTokenAmount(Token token)
	{
		int value;
		if (Singleton.tokenCollection.TryGetValue(token.id, out value))
			return value;
		
		Debug.LogError(token.id + " wasn't found");
		
		// -1 means the id is not in tokenDataList, so it can be told apart from a real count of
		// zero.
		return -1;
	}

	public static void AddToken(Token token)
	{
		if(Singleton == null || token == null)
		{
			Debug.LogError("You have won a heavy pack of nothing");
			return;
		}

		int value;
		// Unknown ids are logged and not added, so only tokens listed in tokenDataList can be
		// collected.
		if (Singleton.tokenCollection.TryGetValue(token.id, out value))
		{
			ObscuredPrefs.SetInt(token.id, ++value);
			Singleton.tokenCollection[token.id] = value;
			ObscuredPrefs.Save();
			Debug.Log("Added " + token.id + ", current amount = " + value);
		}
		else
			Debug.LogError(token.id + " wasn't found");
	}
	
	public static void UseTokens(Token token, int amount)
	{
		int value;
		if (Singleton.tokenCollection.TryGetValue(token.id, out value))
		{
			// If there are too few tokens, nothing is deducted; for example, holding 2 and asking
			// for 3 leaves the count at 2.
			if (value >= amount)
			{
				value -= amount;
				Singleton.tokenCollection[token.id] = value;
				ObscuredPrefs.SetInt(token.id, value);
				ObscuredPrefs.Save();
				Debug.Log("Used " + amount + " " + token.id + ", current amount = " + value);
			}
			else
				Debug.Log("Not enough " + token.id + ", needed = " + amount + ", have = " + value);
		}
		else
			Debug.LogError("Token " + token.id + " wasn't found");
	}

	/// <summary>
	/// Checks if given token amout <= current token amount
	/// </summary>
	public static bool IsEnoughTokens(Token token, int neededAmount)
	{
		int value;
		if (Singleton.tokenCollection.TryGetValue(token.id, out value))
		{
			if (value >= neededAmount)
				return true;
		}
		else
			Debug.LogError(token.id + " wasn't found");
		// Also returns false for an unknown id, the same as for too few tokens.
		return false;
	}

	public static Token GetRandomToken(Token.TokenType tokenType)
	{
        if (Singleton == null)
            return null;

        int count = 0;
        List<Token> tokenList = new List<Token>();
	    if (tokenType == Token.TokenType.Car)
	    {
	        // A car token comes from a random car holder returned by
	        // getNotPurchasedHoldersWithTokens. If that list is empty, the code falls through to
	        // the generic pick by type.
	        var fitnessHolders = GameManager.Player.carCollectionInstance.getNotPurchasedHoldersWithTokens;
	        if (fitnessHolders.Count > 0)
	        {
                count = UnityEngine.Random.Range(0, fitnessHolders.Count);
	            return fitnessHolders[count].pattern.price.token;
	        }
	        else
	        {
                Debug.LogError("Haven't found any car token that fits requirements.");
	        }
	    }
        if(tokenType == Token.TokenType.CarSkin)
	    {
	        var holders = GameManager.Player.carCollectionInstance.holders;
	        var maxTierHolder = GameManager.Player.carCollectionInstance.getHighestTierPurchasedHolder;
	        if (holders.Count > 0)
	        {
	            foreach (var holder in holders)
	            {
                    // Check only for cars at most one tier above the highest purchased car.
	                if (holder.pattern.tier <= maxTierHolder.pattern.tier + 1)
	                {
	                    var skinCount = 0;
	                    foreach (var carSkin in holder.pattern.carSkins)
	                    {
	                        // A skin counts only if it is active, not the default, not bought, has
	                        // a token price above zero, and its token is active, listed in
	                        // tokenDataList and not already collected.
	                        if (carSkin.isActive && !carSkin.isDefault && !carSkin.isPurchased &&
                                carSkin.price.token != null && carSkin.price.tokenAmount > 0 &&
                                Singleton.tokenDataList.Contains(carSkin.price.token) &&
                                carSkin.price.token.active && !tokenList.Contains(carSkin.price.token))
	                        {
	                            tokenList.Add(carSkin.price.token);
	                            skinCount++;
	                        }
	                    }
	                }
	            }

	            if (tokenList.Count > 0)
	            {
	                count = UnityEngine.Random.Range(0, tokenList.Count);
                    return tokenList[count];
	            }
	            else
	                Debug.LogError("Haven't found any skin token that fits requirements.");
	        }
	    }
        tokenList = GetActiveTokensByType(tokenType);
	    // Random.Range(0, 0) returns 0, so an empty list is safe here; it returns null.
	    count = UnityEngine.Random.Range(0, tokenList.Count);
        return (tokenList.Count > 0) ? tokenList[count] : null;
	}

    public static List<Token> GetActiveTokensByType(Token.TokenType tokenType)
	{
		List<Token> activeTokens = new List<Token>();
		for (int i = 0; i < Singleton.tokenDataList.Count; i++)
		{
			var token = Singleton.tokenDataList[i];
			if (token.active && token.tokenType == tokenType)
				activeTokens.Add(token);
		}
		return activeTokens;
	}

	public override string ToString()
	{
		string tokenCollectionToString = "Token Collection: \n";
		// Builds one tab-indented "id | count" line per token.
		foreach (var key in tokenCollection.Keys)
		{
			var value = tokenCollection[key];

			tokenCollectionToString += "\t" + key + " | " + value + "\n";
		}
		return tokenCollectionToString;
	}
}
