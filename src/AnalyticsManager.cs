/*
 * Lazily finds the scene's AnalyticsManager and forwards a game event to the analytics service
 * under the enum member's name, together with the level number.
 */
using UnityEngine;

using Services;

public class AnalyticsManager : MonoBehaviour
{
	private static AnalyticsManager m_instance;
	public static AnalyticsManager Instance
	{
		get
		{
			if (m_instance == null)
				m_instance = FindObjectOfType<AnalyticsManager>();
			return m_instance;
		}
	}

	public enum Event { FinishLevel, OutLevel, NoFuelLevel }

	public void LogEvent(Event e, int level)
	{
		Analytics.LogEvent(e.ToString(), level);
	}
}
