/*
 * Reports gameplay, shop, ad, tutorial and login analytics as AppMetrica events. Each helper wraps
 * its payload in one more dictionary level and passes it up a chain that ends in Event, which
 * lower-cases the event name and catches and logs any reporting exception. For example,
 * Currency(HardCoin, 5) becomes the event "shop" with data {"spent": {"HardCoin": 5}}. Level
 * events also nest the payload under the current level's full name, so they need
 * GameManagersScript.CurrentLevel and ServerInteractionScript.CurrentCity to be set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace GameAnalytics
{
    public static class AnalyticsV2
    {
        #region Events
        public static string CurrentLevelFullName
        {
            get
            {
                // Joins level name, city name, level type and complexity with " - ". Level
                // lower-cases the result and uses it as a dictionary key, so two levels that give
                // the same text share one key.
                return GameManagersScript.CurrentLevel.Name + " - " + ServerInteractionScript.CurrentCity.Name + " - " + GameManagersScript.CurrentLevel.Type + " - " + GameManagersScript.CurrentLevel.Complexity;
            }
        }
        public static void Event(string message, Dictionary<string, object> data)
        {
            try
            {
                // Only the event name is lower-cased, not the keys in data. A null message throws
                // inside the try, so it is logged rather than raised.
                AppMetrica.Instance.ReportEvent(message.ToLower(), data);

            }
            catch (Exception ex)
            {
                DgLog.LogError(ex);
            }
        }
        #endregion

        #region Monetization
        public enum CurrencyType
        {
            Real,
            HardCoin,
            SoftCoin,
        }
        public enum ItemPurchasedEType
        {
            SkipTravel,
            Ticket,
            Car,
            LevelContinue,
        }
        /// <summary>
        /// Top of the monetization chain: every Spent, Bought, Currency, Item and Error call ends
        /// up here as a "shop" event.
        /// </summary>
        public static void Shop(Dictionary<string, object> data)
        {
            AnalyticsV2.Event("shop", data);
        }

        public static void Spent(Dictionary<string, object> data)
        {
            Shop(new Dictionary<string, object>
            {
                { "spent", data }
            });
        }

        /// <summary>
        /// The enum name is used as the key without lower-casing, so SoftCoin stays "SoftCoin".
        /// Item, by contrast, lower-cases its key.
        /// </summary>
        public static void Currency(CurrencyType currencyType, long count)
        {
            Spent(new Dictionary<string, object>
            {
                { currencyType.ToString(), count }
            });
        }

        public static void Bought(Dictionary<string, object> data)
        {
            Shop(new Dictionary<string, object>
            {
                { "bought", data }
            });
        }

        /// <summary>
        /// The type is lower-cased, so Item("Car", 1) reports {"bought": {"car": 1}} under "shop".
        /// </summary>
        public static void Item(string type, long count)
        {
            Bought(new Dictionary<string, object>
            {
                { type.ToLower(), count }
            });
        }

        public static void Error(string message)
        {
            Shop(new Dictionary<string, object>
            {
                { "error", message.ToLower() }
            });
        }
        #endregion
        #region AD
        public enum ADEType
        {
            Requested,
            Rewarded,
            Aborted,
            Failed,
        }

        public static void AD(Dictionary<string, object> data)
        {
            AnalyticsV2.Event("ad", data);
        }

        public static void Unmotivated()
        {
            AD(new Dictionary<string, object>
            {
                {"unmotivated", "request" }
            });
        }

        /// <summary>
        /// Each ADEType becomes a lower-case value under "motivated", for example Rewarded gives
        /// "rewarded".
        /// </summary>
        public static void Motivated(ADEType adeType)
        {
            AD(new Dictionary<string, object>
            {
                {"motivated", adeType.ToString().ToLower()}
            });
        }
        #endregion
        #region Level
        public enum EndOfLevelEType
        {
            Win,
            Lose,
        }
        public enum LevelContinueEType
        {
            Continue,
            Restart,
        }
        /// <summary>
        /// CurrentLevelFullName is read outside Event's try block. If the current level or city is
        /// null, the exception reaches the caller instead of being logged.
        /// </summary>
        public static void Level(Dictionary<string, object> data)
        {
            Dictionary<string, object> dataRoot = new Dictionary<string, object>();
            dataRoot.Add(CurrentLevelFullName.ToLower(), data);
            AnalyticsV2.Event("level", dataRoot);
        }

        public static void WinLose(EndOfLevelEType endOfLevelEType)
        {
            Level(new Dictionary<string, object>
            {
                { "win-lose", endOfLevelEType.ToString().ToLower() }
            });
        }


        public static void ContinueRestart(LevelContinueEType levelContinueEType)
        {
            Level(new Dictionary<string, object>
            {
                { "continue-restart", levelContinueEType.ToString().ToLower() }
            });
        }
        /// <summary>
        /// Sends one snapshot of the session result under "result". Call it only after
        /// CurrentGameSession.Result has been filled in.
        /// </summary>
        public static void Result()
        {
            Level(new Dictionary<string, object>
            {
                { "result", new Dictionary<string, object>{
                    {"stars", ServerInteractionScript.CurrentGameSession.Result.stars},
                    {"time", ServerInteractionScript.CurrentGameSession.Result.time},
                    {"steps", ServerInteractionScript.CurrentGameSession.Steps},
                    {"continues", GameManagersScript.ContinuesRequested},
                    {"hints",  GameManagersScript.HintsRequested},
                } }
            });
        }
        
        /// <summary>
        /// The constant 1 marks one level entry. Each call reports it again.
        /// </summary>
        public static void Enter()
        {
            Level(new Dictionary<string, object>
            {
                { "enter", 1 }
            });
        }
        #endregion
        #region Tutorial
        /// <summary>
        /// The "end" value is the user's total progress stars at the time of the call, not a count
        /// for the tutorial.
        /// </summary>
        public static void Tutorial()
        {
            AnalyticsV2.Event("tutorial", new Dictionary<string, object>
            {
                { "end", ServerInteractionScript.CurrentUser.Progress.stars }
            });
        }
        #endregion
        #region Login
        public static void Register()
        {
            // Sends only the event name, with an empty payload.
            AnalyticsV2.Event("register", new Dictionary<string, object>());
        }
        #endregion
    }
}
