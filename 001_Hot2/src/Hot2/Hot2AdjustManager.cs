/*
 * Starts the Adjust SDK and sends its tracking events, taking every event token from the SDK token
 * table through Hot2ConfigTool.GetSDKTokenConfig2Key. Each Send method looks up its token and does
 * nothing when the token is empty. Otherwise it hands the token and its key/value pairs to
 * PutEvent, which attaches them as callback parameters. SendStageStartEvent and SendStageEndEvent
 * share StartTime, so a stage's duration is measured from the matching start call.
 */
using com.adjust.sdk;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Hot2
{
    public class Hot2AdjustManager : Hot2Singleton<Hot2AdjustManager>
    {
        static Dictionary<string, Hot2Token> mdic;

        public void InitConfig()
        {
            // The lookup returns an empty string when the row is missing or the table fails to
            // load, and that leaves the SDK unstarted.
            var yourAppToken = Hot2ConfigTool.GetSDKTokenConfig2Key("adjustID");
            if (!string.IsNullOrEmpty(yourAppToken))
            {
                AdjustConfig adjustConfig = new AdjustConfig(yourAppToken, AdjustEnvironment.Production);
                adjustConfig.setLogLevel(AdjustLogLevel.Verbose); // AdjustLogLevel.Suppress to disable logs
                adjustConfig.setLogDelegate(delegate (string msg)
                {
                    Debug.Log(msg);
                });
                Adjust.start(adjustConfig);
            }
        }

        public void PutEvent(string eventToken, params (string, string)[] list)
        {
            AdjustEvent adjustEvent = new AdjustEvent(eventToken);

            // list is null when the one-argument overload forwards an explicit null as the whole
            // params array.
            if (list != null)
            {
                foreach (var item in list)
                {
                    adjustEvent.addCallbackParameter(item.Item1, item.Item2); // key, value
                }
            }

            Adjust.trackEvent(adjustEvent);
            Debug.Log("Event: " + eventToken);
        }

        public void PutEvent(string eventToken)
        {
            PutEvent(eventToken,null);
        }

        public void SendAdEvent(string desc, Hot2AdsType type)
        {
            var tempToken = Hot2ConfigTool.GetSDKTokenConfig2Key("ad");
            if (!string.IsNullOrEmpty(tempToken))
            {
                // type is sent as the enum's integer value, not its name.
                PutEvent(tempToken,
                        ("id", desc),
                        ("type", ((int)type).ToString()));
            }
        }

        public void SendNoAdEvent(string desc, Hot2AdsType type)
        {
            var tempToken = Hot2ConfigTool.GetSDKTokenConfig2Key("noad");
            if (!string.IsNullOrEmpty(tempToken))
            {
                PutEvent(tempToken,
                    ("id", desc),
                    ("type", ((int)type).ToString()));
            }
        }

        public void SendOpenEvent()
        {
            var tempToken = Hot2ConfigTool.GetSDKTokenConfig2Key("open");
            if (!string.IsNullOrEmpty(tempToken))
            {
                PutEvent(tempToken);
            }
        }

        /// <summary>
        /// Set when the singleton is created and reset only by SendStageStartEvent when its token
        /// exists, so without that token durations count from creation.
        /// </summary>
        DateTime StartTime = DateTime.Now;

        public void SendStageStartEvent(int level)
        {
            var tempToken = Hot2ConfigTool.GetSDKTokenConfig2Key("stage_start");
            if (!string.IsNullOrEmpty(tempToken))
            {
                StartTime = DateTime.Now;
                PutEvent(tempToken,
                    ("id", level.ToString()));
            }
        }

        public void SendStageEndEvent(int level, bool result)
        {
            var tempToken = Hot2ConfigTool.GetSDKTokenConfig2Key("stage_end");
            if (!string.IsNullOrEmpty(tempToken))
            {
                // Elapsed seconds are truncated to an int, so 90.7 seconds is reported as 90.
                var time = (int)DateTime.Now.Subtract(StartTime).TotalSeconds;
                // next_stage_id is always level + 1, and result carries the integer value of
                // Result.E_WIN or Result.E_LOSE.
                PutEvent(tempToken,
                    ("id", level.ToString()),
                    ("next_stage_id", (level + 1).ToString()),
                    ("time", time.ToString()),
                    ("result", (result?(int)Result.E_WIN:(int)Result.E_LOSE).ToString()));
            }
        }
    }
}
