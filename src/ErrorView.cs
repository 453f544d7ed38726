/*
 * Shows an exception's type, source, message and stack trace on a panel, and can wrap an action so
 * that anything it throws is displayed instead of propagating.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ErrorView : MonoBehaviour
{
	private static ErrorView _instance;
	public static ErrorView Instance
	{
		get
		{
			if (_instance == null)
			{
				// Only searched for, never created, so Instance is null when no ErrorView exists
				// in the scene.
				_instance = FindObjectOfType<ErrorView>();
			}

			return _instance;
		}
	}

	public GameObject viewParent;
	public Text errorType;
	public Text errorSource;
	public Text errorMessage;
	public Text errorStackTrace;

	public void Show(Exception exception)
	{
		errorType.text = exception.GetType().ToString();
		errorSource.text = exception.Source;
		errorMessage.text = exception.Message;
		errorStackTrace.text = exception.StackTrace;

		viewParent.SetActive(true);
	}

	public void Hide()
	{
		viewParent.SetActive(false);
	}

	public void TryCatch(Action action)
	{
		try
		{
			// A null action does nothing; an exception is swallowed here after being shown.
			action?.Invoke();
		}
		catch (Exception exception)
		{
			Show(exception);
		}
	}
}
