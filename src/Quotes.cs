/*
 * At start, loads one quote for each non-empty line of a text asset. Each call then returns a
 * random quote, drawing up to 10 times to avoid repeating the previous one.
 */
using UnityEngine;
using System.Collections.Generic;

public class Quotes : MonoBehaviour 
{
	List<string> quotesList = new List<string>();
	public TextAsset quotesFile;
	string lastQuote;

	public string GetRandomQuote()
	{
		string quote = null;
		int NB_TRIES = 10;

		do
		{
			quote = quotesList[Random.Range (0, quotesList.Count)];
			NB_TRIES--;
		} while (lastQuote == quote && NB_TRIES > 0);

		lastQuote = quote;
		return quote;
	}

	void Start()
	{
		quotesList.AddRange(quotesFile.text.Split(new string[]{ "\n", "\r\n" }, System.StringSplitOptions.RemoveEmptyEntries));
	}

	void Update () 
	{
	
	}
}
