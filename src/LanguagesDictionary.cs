/*
 * Maps Language values to display names; the static constructor fills RU and EN once, before the
 * class is first used.
 */
using System.Collections.Generic;
 
public static class LanguagesDictionary{
 
public static Dictionary<Language, string> dictionary;
static LanguagesDictionary ()
{
   dictionary = new Dictionary<Language, string> ();
 
dictionary.Add(Language.RU, "Русский");
dictionary.Add(Language.EN, "English");
 
    } 
}
