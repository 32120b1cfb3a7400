/*
 * Holds two in-memory language tables: ActiveLanguages, filled once by the static constructor in
 * fixed order, and EditLanguages, rebuilt by LoadEditLanguages as a copy with an extra empty-code
 * entry at the front. Each entry's Id is its list position at insertion, so positional lookups and
 * code lookups agree while the lists are only appended to. The helpers below map positions to
 * codes and codes to positions. Unknown input falls back to the first entry, or to 0 or -1
 * depending on the method. The current language and text direction are read from the global
 * settings. Most methods catch exceptions, log them and return a default value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace GazeSpeaker
{
    /// <summary>
    /// One language entry. Flow carries the text direction used for right-to-left scripts.
    /// </summary>
    public class Language
    {
        /// <summary>
        /// Callers set this to the entry's position in its list. Language(int) and CurrentFlow
        /// index by position, not by this value.
        /// </summary>
        public int Id { get; set; }
        public string Code { get; set; }
        /// <summary>
        /// Differs from Code for two built-in entries ("no"/"nb" and "iw"/"he"). None of the
        /// methods below read it.
        /// </summary>
        public string Code2 { get; set; }
        public string Name { get; set; }
        public string KeyboardId { get; set; }
        public FlowDirection Flow { get; set; }

        public Language(int id, string code, string code2, string name, string keyboard, FlowDirection flow)
        {
            Id = id;
            Code = code;
            Code2 = code2;
            Name = name;
            KeyboardId = keyboard;
            Flow = flow;
        }
    }

    public static class GazeLanguages
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Built-in order defines the ids. Index 0 ("en") is the fallback for out-of-range ids and
        /// unknown codes.
        /// </summary>
        public static List<Language> ActiveLanguages;
        /// <summary>
        /// Empty until LoadEditLanguages is called.
        /// </summary>
        public static List<Language> EditLanguages;

        /// <summary>
        /// Matches the position of "fr" in ActiveLanguages: "en" is 0, "es" is 1, "fr" is 2.
        /// </summary>
        public const int LanguageFrench = 2;

        /// <summary>
        /// Appends an entry whose Id is the count before the add, so the first call on an empty
        /// list gives Id 0, the next Id 1. flowRight true selects RightToLeft.
        /// </summary>
        public static void AddLanguage(ref List<Language> languages, string code, string code2, string name, string keyboard, bool flowRight)
        {
            try
            {
                int idx = languages.Count;
                FlowDirection f = FlowDirection.LeftToRight;

                if (flowRight)
                    f = FlowDirection.RightToLeft;
                else
                    f = FlowDirection.LeftToRight;

                languages.Add(new Language(idx, code, code2, name, keyboard, f));
            }
            catch (Exception e)
            {
                log.Error("load edit languages", e);
            }
        }

        /// <summary>
        /// Runs before the first use of any member. Creates both lists and fills ActiveLanguages
        /// with 29 entries; only "iw" and "ar" are right-to-left.
        /// </summary>
        static GazeLanguages()
        {
            ActiveLanguages = new List<Language>();
            EditLanguages = new List<Language>();

            try
            {
                AddLanguage(ref ActiveLanguages, "en", "en", "English", "QWERTY", false);
                AddLanguage(ref ActiveLanguages, "es", "es", "Español","QWERTY",false);
                AddLanguage(ref ActiveLanguages, "fr", "fr", "Français","AZERTY",false);
                AddLanguage(ref ActiveLanguages, "de", "de", "Deutsch","QWERTZ",false);
                AddLanguage(ref ActiveLanguages, "it", "it", "Italiano","QWERTY",false);
                AddLanguage(ref ActiveLanguages, "nl", "nl", "Nederlands","QWERTY",false);
                AddLanguage(ref ActiveLanguages, "pt", "pt", "Português","QWERTY",false);
                AddLanguage(ref ActiveLanguages, "da", "da", "Dansk","dansk",false);
                AddLanguage(ref ActiveLanguages, "fi", "fi", "Suomi","QWERTY",false);
                AddLanguage(ref ActiveLanguages, "no", "nb", "Norsk","QWERTY",false);
                AddLanguage(ref ActiveLanguages, "sv", "sv", "Svenska","QWERTY", false);
                AddLanguage(ref ActiveLanguages, "pl", "pl", "Polskie","QWERTY",false);
                AddLanguage(ref ActiveLanguages, "ru", "ru", "Русский","russian",false);
                AddLanguage(ref ActiveLanguages, "ja", "ja", "日本語","QWERTY",false);
                AddLanguage(ref ActiveLanguages, "ko", "ko", "한국어","QWERTY",false);
                AddLanguage(ref ActiveLanguages, "zh", "zh", "中文","QWERTY",false);
                AddLanguage(ref ActiveLanguages, "iw", "he", "עברית","hebrew",true);
                AddLanguage(ref ActiveLanguages, "bg", "bg", "български","QWERTY",false);
                AddLanguage(ref ActiveLanguages, "cs", "cs", "České","QWERTY",false);
                AddLanguage(ref ActiveLanguages, "el", "el", "Ελληνική","QWERTY",false);
                AddLanguage(ref ActiveLanguages, "hi", "hi", "हिन्दी","QWERTY",false);
                AddLanguage(ref ActiveLanguages, "hu", "hu", "magyar","QWERTY",false);
                AddLanguage(ref ActiveLanguages, "id", "id", "Indonesia","QWERTY",false);
                AddLanguage(ref ActiveLanguages, "is", "is", "íslenska","QWERTY",false);
                AddLanguage(ref ActiveLanguages, "ro", "ro", "română","QWERTY",false);
                AddLanguage(ref ActiveLanguages, "sk", "sk", "slovenský","QWERTY",false);
                AddLanguage(ref ActiveLanguages, "th", "th", "ไทย","QWERTY",false);
                AddLanguage(ref ActiveLanguages, "tr", "tr", "türk","QWERTY-TR",false);
                AddLanguage(ref ActiveLanguages, "ar", "ar", "العربية","arabic",true);
            }
            catch (Exception e)
            {
                log.Error("load edit languages", e);
            }
        }

        /// <summary>
        /// Clears the list, then adds a placeholder with an empty code and the localized
        /// default-language name at index 0. Each active entry is then copied after it, so edit
        /// index = active index + 1: "fr" is 2 in ActiveLanguages and 3 here. The copies are new
        /// Language objects, so changing them leaves ActiveLanguages untouched.
        /// </summary>
        static public void LoadEditLanguages()
        {
            try
            {
                EditLanguages.Clear();

                AddLanguage(ref EditLanguages, "", "", Localization.Strings.DefaultLanguage, "QWERTY", false);

                foreach (var L in ActiveLanguages)
                {
                    int idx = EditLanguages.Count;
                    EditLanguages.Add(new Language(idx, L.Code,L.Code2, L.Name,L.KeyboardId, L.Flow));
                }
            }
            catch (Exception e)
            {
                log.Error("load edit languages", e);
            }
        }

        /// <summary>
        /// Codes of every active language except "en", in table order. The built-in table gives 28
        /// codes.
        /// </summary>
        public static List<string> TargetLanguages()
        {
            List<string> ret = new List<string>();
            
            try
            {
                foreach (var L in ActiveLanguages)
                {
                    if (L.Code != "en")
                        ret.Add(L.Code);
                }
            }
            catch (Exception e)
            {
                log.Error("target languages", e);
            }

            return ret;
        }

        /// <summary>
        /// Returns the settings' DefaultLanguage code when it is non-empty, otherwise the first
        /// active code ("en"). Returns "" if anything throws.
        /// </summary>
        static public string CurrentLanguage()
        {
            try
            {
                if (GazeSettings.Global.DefaultLanguage != "")
                    return GazeSettings.Global.DefaultLanguage;

                return ActiveLanguages[0].Code;
            }
            catch (Exception e)
            {
                log.Error("current language", e);
                return "";
            }
        }

        /// <summary>
        /// Uses DefaultLanguageId as a position in ActiveLanguages, independently of the
        /// DefaultLanguage code read by CurrentLanguage. An out-of-range id such as -1 falls back
        /// to entry 0, which is left-to-right.
        /// </summary>
        static public FlowDirection CurrentFlow()
        {
            try
            {
                int idLanguage = GazeSettings.Global.DefaultLanguageId;
                if (idLanguage >= 0 && idLanguage < ActiveLanguages.Count())
                    return ActiveLanguages[idLanguage].Flow;

                return ActiveLanguages[0].Flow;
            }
            catch (Exception e)
            {
                log.Error("currentflow", e);
                return FlowDirection.LeftToRight;
            }
        }

        /// <summary>
        /// Maps a position to a code. Out-of-range positions fall back to entry 0, so Language(99)
        /// returns "en".
        /// </summary>
        static public string Language(int i)
        {
            try
            {
                if (i >= 0 && i < ActiveLanguages.Count())
                    return ActiveLanguages[i].Code;

                return ActiveLanguages[0].Code;
            }
            catch (Exception e)
            {
                log.Error("language", e);
                return "";
            }
        }

        /// <summary>
        /// Same mapping over EditLanguages. Once loaded, the fallback entry 0 is the empty-code
        /// placeholder. If the list is still empty, indexing throws and the catch returns "".
        /// </summary>
        static public string EditLanguage(int i)
        {
            try
            {
                if (i >= 0 && i < EditLanguages.Count())
                    return EditLanguages[i].Code;

                return EditLanguages[0].Code;
            }
            catch (Exception e)
            {
                log.Error("edit language", e);
                return "";
            }
        }

        /// <summary>
        /// Maps a code to a position, returning 0 for an unknown code, which cannot be told apart
        /// from "en". Use FindLanguageId to detect absence.
        /// </summary>
        static public int LanguageId(string code)
        {
            int i = 0;

            try
            {
                foreach (var L in ActiveLanguages)
                {
                    if (L.Code == code)
                        return i;

                    i++;
                }
            }
            catch(Exception e)
            {
                log.Error("language Id", e);
            }

            return 0;
        }

        /// <summary>
        /// Unknown codes map to 0, the placeholder. An empty code also matches the placeholder at
        /// 0.
        /// </summary>
        static public int EditLanguageId(string code)
        {
            int i = 0;

            try
            {
                foreach (var L in EditLanguages)
                {
                    if (L.Code == code)
                        return i;

                    i++;
                }
            }
            catch (Exception e)
            {
                log.Error("edit language Id", e);
            }

            return 0;
        }

        /// <summary>
        /// Returns -1 for absent codes. Matching uses Code, not Code2, so "iw" gives 16 while "he"
        /// gives -1.
        /// </summary>
        static public int FindLanguageId(string code)
        {
            int i = 0;

            try
            {
                foreach (var L in ActiveLanguages)
                {
                    {
                        if (L.Code == code)
                           return i;
                    }
                    i++;
                }
            }
            catch (Exception e)
            {
                log.Error("find language id", e);
            }

            return -1;
        }

        /// <summary>
        /// Returns -1 when absent. An empty code finds the placeholder at 0 once LoadEditLanguages
        /// has run.
        /// </summary>
        static public int FindEditLanguageId(string code)
        {
            int i = 0;

            try
            {
                foreach (var L in EditLanguages)
                {
                    {
                        if (L.Code == code)
                            return i;
                    }
                    i++;
                }
            }
            catch (Exception e)
            {
                log.Error("find edit language id", e);
            }

            return -1;
        }

        /// <summary>
        /// Passes DefaultLanguage to GazeSpeech.SetVoicesLanguage. When no default language is set,
        /// nothing is called.
        /// </summary>
        static public void SetCulture()
        {
            try
            {
                if (GazeSettings.Global.DefaultLanguage == "")
                    return;

                GazeSpeech.SetVoicesLanguage(GazeSettings.Global.DefaultLanguage);
            }
            catch (Exception e)
            {
                log.Error("set culture", e);
            }
        }

        /// <summary>
        /// Gives the keyboard id for a code, e.g. "fr" gives "AZERTY" and "de" gives "QWERTZ".
        /// Unlike Language(int), an unknown code yields "" rather than the first entry's value.
        /// </summary>
        static public string DefaultKeyboardId(string lang)
        {
            try
            {
                int idLanguage = FindLanguageId(lang);
                if (idLanguage >= 0)
                    return ActiveLanguages[idLanguage].KeyboardId;

                return "";
            }
            catch (Exception e)
            {
                log.Error("default keyboard id", e);
                return "";
            }
        }
    }
}
