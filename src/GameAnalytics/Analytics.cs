/*
 * Sends game events to Google Analytics through GoogleAnalyticsV4. Each helper fills in a fixed
 * category, action, label and value and passes them to Event. Level events use
 * CurrentLevelFullName as the action, so GameManagersScript.CurrentLevel and
 * ServerInteractionScript.CurrentCity must be set when those events are sent.
 */
using GameAnalytics;
using System;
using UnityEngine;

namespace GameAnalytics
{
    public class Analytics
    {
        public static string CurrentLevelFullName
        {
            get
            {
                // level_name ; city_name ; level_type ; level_complexity
                return string.Format("{0} ; {1} ; {2} ; {3}", GameManagersScript.CurrentLevel.Name, ServerInteractionScript.CurrentCity.Name, GameManagersScript.CurrentLevel.Type, GameManagersScript.CurrentLevel.Complexity);
            }
        }

        public static void Event(string category, string action, string label, long value)
        {
            // Any exception thrown by LogEvent is caught and logged, so an analytics failure
            // inside this call does not reach game code.
            try
            {
                GoogleAnalyticsV4.instance.LogEvent(category, action, label, value);
            }
            catch (Exception ex)
            {
                DgLog.LogError(ex);
            }
        }

        public static void DeviceSpent(CurrencyType currency, long count)
        {
            // The device model is the action and the lower-cased currency name is the label, so
            // spending is grouped per device.
            Event("device", SystemInfo.deviceModel, currency.ToString().ToLower(), count);
        }

        public static void ShopSpent(CurrencyType currency, long count)
        {
            Event("shop", "spent", currency.ToString().ToLower(), count);
        }

        public static void SpentCurrency(CurrencyType currency, long count)
        {
            // Records one spend twice, once under device and once under shop.
            DeviceSpent(currency, count);
            ShopSpent(currency, count);
        }

        public static void ShopBought(string type, long value)
        {
            Event("shop", "bought", type, value);
        }

        public static void ShopError(string error)
        {
            Event("shop", "error", error, 0);
        }

        public static void ADUnmotivated()
        {
            Event("ad", "unmotivated", "request", 0);
        }

        public static void ADMotivated(MotivatedAD type)
        {
            Event("ad", "motivated", type.ToString().ToLower(), 0);
        }

        public static void LevelsWL(LevelResult type)
        {
            // Enum names are sent as written, so LevelResult.win gives the label "win".
            Event("levels w/l", CurrentLevelFullName, type.ToString(), 0);
        }

        public static void LevelsCR(LevelContinue type)
        {
            Event("levels c/r", CurrentLevelFullName, type.ToString(), 0);
        }

        public static void LevelsR()
        {
            // Sends five events, one per metric, each with the metric name as its label and the
            // metric's count as its value.
            Event("levels r", CurrentLevelFullName, "stars", ServerInteractionScript.CurrentGameSession.Result.stars);
            Event("levels r", CurrentLevelFullName, "time", ServerInteractionScript.CurrentGameSession.Result.time);
            Event("levels r", CurrentLevelFullName, "steps", ServerInteractionScript.CurrentGameSession.Steps);
            Event("levels r", CurrentLevelFullName, "continues", GameManagersScript.ContinuesRequested);
            Event("levels r", CurrentLevelFullName, "hints", GameManagersScript.HintsRequested);
        }

        public static void LevelsEnter()
        {
            Event("levels e", CurrentLevelFullName, string.Empty, 0);
        }

        public static void TapBegin(Vector2 positon)
        {
            Event("input", "tap", positon.ToString(), 0);
        }

        public static void Register()
        {
            Event("register", string.Empty, string.Empty, 0);
        }

        public enum LevelResult
        {
            win, lose
        }

        public enum LevelContinue
        {
            level_continue, restart
        }

        public enum MotivatedAD
        {
            requested, rewarded, aborted, failed
        }

        public enum BoughtItem
        {
            skip_travel, ticket, car, level_continue
        }
    }
}
