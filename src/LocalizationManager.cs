using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's language and its translations. Localize() gives the text for the current language,
/// or the English text as it is when there is no translation.
/// </summary>
public static class LocalizationManager
{
	public static SystemLanguage CurrentLanguage
	{
		get { return Application.systemLanguage; }
	}

	/// <summary>
	/// English text -> translation, for the texts the game localizes.
	/// </summary>
	private static readonly Dictionary<SystemLanguage, Dictionary<string, string>> table = new Dictionary<SystemLanguage, Dictionary<string, string>>
	{
		{ SystemLanguage.German, new Dictionary<string, string> {
			{ "Sign In", "Anmelden" }, { "Sign Out", "Abmelden" },
			{ "Swipe to Start", "Wischen zum Starten" }, { "Swipe to Continue", "Wischen zum Fortfahren" } } },
		{ SystemLanguage.French, new Dictionary<string, string> {
			{ "Sign In", "Se connecter" }, { "Sign Out", "Se déconnecter" },
			{ "Swipe to Start", "Glisser pour commencer" }, { "Swipe to Continue", "Glisser pour continuer" } } },
		{ SystemLanguage.Russian, new Dictionary<string, string> {
			{ "Sign In", "Войти" }, { "Sign Out", "Выйти" },
			{ "Swipe to Start", "Проведите, чтобы начать" }, { "Swipe to Continue", "Проведите, чтобы продолжить" } } },
		{ SystemLanguage.Swedish, new Dictionary<string, string> {
			{ "Sign In", "Logga in" }, { "Sign Out", "Logga ut" },
			{ "Swipe to Start", "Svep för att börja" }, { "Swipe to Continue", "Svep för att fortsätta" } } },
		{ SystemLanguage.Norwegian, new Dictionary<string, string> {
			{ "Sign In", "Logg inn" }, { "Sign Out", "Logg ut" },
			{ "Swipe to Start", "Sveip for å starte" }, { "Swipe to Continue", "Sveip for å fortsette" } } },
	};

	public static string Localize(this string text)
	{
		Dictionary<string, string> strings;
		string localized;
		if (table.TryGetValue(CurrentLanguage, out strings) && strings.TryGetValue(text, out localized))
		{
			return localized;
		}
		return text;
	}
}
