/*
 * Builds a carousel of achievement cards once the achievement manager has loaded, and draws three
 * filter buttons above it. A coroutine started in Start polls each frame, then InitAchievements
 * walks the array once, applying the static show flags and collapsing achievements that share a
 * target. The filter buttons change those static flags and call Go with this screen's name, and
 * the list reflects them only when InitAchievements runs again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AchievementCarousel : BaseCarousel
{
	public static bool ShowCompletedAchievements = true;
	public static bool ShowNotCompletedAchievements = true;

	/// <summary>
	/// Static, and the shown code only ever clears it: it starts true and InitAchievements sets it
	/// false on the first completed achievement it reaches.
	/// </summary>
	public static bool CompletedListEmpty = true;

	private Rect m_allRect;
	private Rect m_completedRect;
	private Rect m_notCompletedRect;

	private Rect m_completedEmptyRect;

	private GUIStyle m_LeaderboardStyle;

	public override void Awake()
	{
		m_strLabel = "TXT_MENU_ACHIEVEMENTS".L();

		base.Awake();

		// Three equal buttons, each 32% of the width, at 1%, 34% and 67%, leaving 1% gaps between
		// them and at both edges.
		m_allRect = new Rect(Screen.width * 0.01f, Screen.height * 0.1f,Screen.width * 0.32f, Screen.height * 0.07f);
		m_completedRect = new Rect(Screen.width * 0.34f, Screen.height * 0.1f, Screen.width * 0.32f, Screen.height * 0.07f);
		m_notCompletedRect = new Rect(Screen.width * 0.67f, Screen.height * 0.1f, Screen.width * 0.32f, Screen.height * 0.07f);

		m_completedEmptyRect = new Rect(Screen.width *0.01f, Screen.height * 0.3f, Screen.width * 0.98f, Screen.height*0.3f);
	}

	void Start()
	{
		StartCoroutine(WaitForAchievements());
	}

	private IEnumerator WaitForAchievements()
	{
		while (!AchievementManager.GetInstance().IsLoaded())
		{
			yield return null;
		}

		InitAchievements();
	}

	private void InitAchievements()
	{
		AchievementManager.Achievement[] achievements = AchievementManager.GetInstance().GetAchievements();
		List<string> incompleteTargets = new List<string>();

		foreach (AchievementManager.Achievement achievement in achievements)
		{
			// A target that already produced a shown incomplete achievement suppresses every later
			// achievement with that target, so in array order only the first incomplete one
			// appears, along with any completed ones before it.
			if (incompleteTargets.Contains(achievement.Target))
			{
				continue;
			}

			// Checked before the filter, so completed achievements count even while the completed
			// filter hides them.
			if (CompletedListEmpty && achievement.Completed)
			{
				CompletedListEmpty = false;
			}

			if (achievement.Completed && !ShowCompletedAchievements || !achievement.Completed && !ShowNotCompletedAchievements)
			{
				continue;
			}

			bool bIsFB = achievement.Target.StartsWith("FB");
			bool bIsG = achievement.Target.StartsWith("G+");
			bool bIsGC = achievement.Target.StartsWith("GC");

			// Remove all GC ones
			if (!bIsGC)
			{
				AddItem(achievement.Name, achievement);
			}

			// GC targets are recorded too, so a hidden GC entry still blocks later entries with
			// that target.
			if (!achievement.Completed)
			{
				incompleteTargets.Add(achievement.Target);
			}
		}
	}

	public override void OnGUI()
	{
		GUI.skin = ScreenManager.GetInstance().GetDefaultSkin();
		if (m_LeaderboardStyle == null)
		{
			m_LeaderboardStyle = GUI.skin.GetStyle("LeaderboardStyle");
			m_LeaderboardStyle.fontSize = (int) (Screen.width * 25f / 480f);
		}

		// Show All
		GUI.color = new Color(1, 1, 1, ShowCompletedAchievements && ShowNotCompletedAchievements ? 1f : 0.5f);
		// The active filter is drawn opaque with COLORS[1], and the other two fade to half alpha
		// with COLORS[2].
		GUI.backgroundColor = ShowCompletedAchievements && ShowNotCompletedAchievements ? ConstantManager.COLORS[1] : ConstantManager.COLORS[2];
		if (GUI.Button(m_allRect, "TXT_ALL".L(), m_LeaderboardStyle))
		{
			ShowCompletedAchievements = true;
			ShowNotCompletedAchievements = true;
			ScreenManager.GetInstance().Go("AchievementCarousel");
		}

		// Show Completed
		GUI.color = new Color(1, 1, 1, ShowCompletedAchievements && !ShowNotCompletedAchievements ? 1f : 0.5f);
		GUI.backgroundColor = ShowCompletedAchievements && !ShowNotCompletedAchievements ? ConstantManager.COLORS[1] : ConstantManager.COLORS[2];
		if (GUI.Button(m_completedRect, "TXT_COMPLETED".L(), m_LeaderboardStyle))
		{
			ShowCompletedAchievements = true;
			ShowNotCompletedAchievements = false;
			ScreenManager.GetInstance().Go("AchievementCarousel");
		}

		// Show Not Completed
		GUI.color = new Color(1, 1, 1, !ShowCompletedAchievements && ShowNotCompletedAchievements ? 1f : 0.5f);
		GUI.backgroundColor = !ShowCompletedAchievements && ShowNotCompletedAchievements ? ConstantManager.COLORS[1] : ConstantManager.COLORS[2];
		if (GUI.Button(m_notCompletedRect, "TXT_INCOMPLETE".L(), m_LeaderboardStyle))
		{
			ShowCompletedAchievements = false;
			ShowNotCompletedAchievements = true;
			ScreenManager.GetInstance().Go("AchievementCarousel");
		}

		if (CompletedListEmpty && ShowCompletedAchievements && !ShowNotCompletedAchievements)
		{
			GUI.color = ConstantManager.COLORS[0];
			GUIStyle empty = GUI.skin.GetStyle("AchievementsListEmpty");
			empty.fontSize = (int) (Screen.height * 0.04f);
			GUI.Label(m_completedEmptyRect, new GUIContent("TXT_ACHIEVEMENTS_NONE".L()), empty);
		}

		base.OnGUI();
	}
}
