/*
 * Runs a callback after a delay, optionally repeating, through an enumerator that the caller must
 * run as a coroutine. Stop sets a flag checked before and after each wait, which ends the loop.
 * The static helpers build a Timer internally and return only its enumerator.
 */
using System;
using System.Collections;
using UnityEngine;

public class Timer 
{
	public bool Repeat
	{
		get { return repeat; }
	}

	private bool repeat = false;
	private bool stop = false;
	private float duration = 0;
	private Action callback;

	public Timer(float duration, bool repeat, Action callback)
	{
		this.stop = false;
		this.repeat = repeat;
		this.duration = duration;
		this.callback = callback;
	}

	public IEnumerator Start()
	{
		do
		{
			if (!stop)
			{
				yield return new WaitForSeconds (duration);

				// A Stop during the wait cancels this call.
				if (callback != null && !stop)
				{
					callback ();
				}
			}
		}
		while(repeat && !stop);
	}

	public void Stop()
	{
		this.stop = true;
	}

	public static IEnumerator Start(float duration, Action callback)
	{
		return Start(duration, false, callback);
	}

	public static IEnumerator Start(float duration, bool repeat, Action callback)
	{
		Timer t = new Timer (duration, repeat, callback);
		return t.Start ();
	}
}
