/*
 * Loads one language's strings from the "lang" XML text resource into a lookup table and returns
 * them by name. SetLanguage must run before GetString. Each call replaces the table and saves the
 * chosen language to the statistics.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public static class Lang {
    private static Dictionary<string, string> m_Strings;
    public static GameLanguages CurrentLang { get; set; }

    public static string GetXml() {
        TextAsset textAsset =
            (TextAsset) Resources.Load("lang", typeof (TextAsset));
        Debug.Log(textAsset.text);
        return textAsset.text;
    }

    public static void SetLanguage(string lang) {
        string xmlLang = GetXml();

        XmlDocument xmlFile = new XmlDocument();
        xmlFile.LoadXml(xmlLang);

        m_Strings = new Dictionary<string, string>();

        // Takes the root's first child element named after the language. If there is none, the new
        // table stays empty, so every later lookup logs an error and returns an empty string.
        XmlElement elemLang = xmlFile.DocumentElement[lang];
        if (elemLang != null) {
            foreach (XmlElement elem in elemLang.ChildNodes) {
                // A repeated name attribute overwrites the earlier entry.
                m_Strings[elem.GetAttribute("name")] = elem.InnerText;
            }

            if (lang == "Russian") {
                CurrentLang = GameLanguages.Russian;
            } else {
                CurrentLang = GameLanguages.English;
            }

            Statistic.statistic.Language = lang;
            Statistic.Save();
        } else {
            Debug.LogError("The specified language does not exist: " + lang);
        }
    }

    public static string GetString(string name) {
        if (!m_Strings.ContainsKey(name)) {
            Debug.LogError("The specified string does not exist: " + name);
            return string.Empty;
        } else {
            return m_Strings[name];
        }
    }
}
