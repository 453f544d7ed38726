/*
 * Runs work on the thread pool and reports back through callbacks. Run awaits one action and then
 * calls onComplete or onFail, optionally cancelling on scene unload. Repeat loops an action with a
 * pause between rounds.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public static class AsyncUtility
{
	public enum AbortionCase
	{
		Never,
		OnSceneLoading,
	}

	public static async void Run(Action action, AbortionCase abortionCase, Action onComplete, Action onFail)
	{
		var cancellation = new CancellationTokenSource();

		UnityAction<Scene> delegateOnSceneLoading = _ =>
		{
			cancellation.Cancel();
		};

		if (abortionCase == AbortionCase.OnSceneLoading)
		{
			SceneManager.sceneUnloaded += delegateOnSceneLoading;
		}

		var errorInAction = false;

		try
		{
			// A throw from the action, or a cancellation before it starts, lands in the catch
			// below and routes to onFail instead of escaping the async void.
			await Task.Run(action, cancellation.Token);
		}
		catch
		{
			errorInAction = true;
		}

		try
		{
			if (errorInAction == true)
			{
				onFail?.Invoke(); return;
			}

			onComplete?.Invoke();
		}
		catch (Exception e) { UnityEngine.Debug.LogException(e); }
		finally
		{
			// Runs on the onFail return path too, so the unload handler never outlives this call.
			if (abortionCase == AbortionCase.OnSceneLoading)
			{
				SceneManager.sceneUnloaded -= delegateOnSceneLoading;
			}
		}
	}

	public static async void Repeat(Action asyncAction, Action beforeWait, int millisecondsWait)
	{
		while (true)
		{
			// Each round waits for the action to finish before beforeWait runs, so rounds never
			// overlap.
			await Task.Run(asyncAction);

			beforeWait?.Invoke();

			await Task.Delay(millisecondsWait);
		}
	}
}
