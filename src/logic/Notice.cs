/*
 * Fetches the newest in-game notice for the stage-select screen, keeps it in _detail and publishes
 * it through the static CurrentNotice. A plain notice is published as soon as it parses. An
 * event-stage notice first downloads its asset bundle to read the goal and stage id from
 * stage.json, and waits in _detailWaitingForStageInfo meanwhile. confirm then either grants the
 * reward and reports it to the server, or downloads the stage again and hands it to PortalToGame.
 * Shown and confirmed flags are kept per notice timestamp in PlayerData, which stops a reward
 * being granted twice.
 */
namespace logic
{
    using LitJson;
    using logic.level;
    using System;
    using UnityEngine;

    public class Notice
    {
        private SelectStage _selectStage;
        private Detail _detail;
        private Detail _detailWaitingForStageInfo;
        /// <summary>
        /// Shared with Networks, which updates confCount on it only while its timestamp still
        /// matches.
        /// </summary>
        public static Detail CurrentNotice = null;

        /// <summary>
        /// Each construction discards the previous notice and unloads any event stage. The request
        /// is only started here, and its reply arrives on a later frame after the fields below are
        /// reset, so those resets cannot erase the result.
        /// </summary>
        public Notice(SelectStage selectStage)
        {
            this._selectStage = selectStage;
            CurrentNotice = null;
            Networks.Instance().getLatestNotice(new Action<string>(this.onGetLatestNotice));
            this._detail = null;
            this._detailWaitingForStageInfo = null;
            selectStage.PortalToGame.unloadEventStage();
        }

        /// <summary>
        /// Returns true when there is no notice; otherwise it compares the end time with now, both
        /// in seconds since year 1. endTimestamp is in milliseconds, so an end of 5000 becomes 5
        /// Unix seconds before conversion. Once the end has passed, the notice is dropped and
        /// getDetail returns null.
        /// </summary>
        public bool checkExpired()
        {
            if (this._detail == null)
            {
                return true;
            }
            long num = misc.Helper.GetUtcSecFromUnixTimestamp(this._detail.endTimestamp / 0x3e8L);
            long num2 = misc.Helper.GetUtcSec();
            if (num2 > num)
            {
                this._detail = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Needs a current notice, so callers check getDetail or checkExpired first. Returns false
        /// only when this notice was already confirmed.
        /// </summary>
        public bool confirm()
        {
            if (PlayerData.getNoticeValue(this._detail.timestamp, "isConfirmed") == 1)
            {
                return false;
            }
            NoticeType type = (NoticeType) this._detail.type;
            if (type == NoticeType.EVENT_STAGE)
            {
                // If an event stage bundle is already loaded, nothing new starts but true is still
                // returned.
                if ((PortalToGame.CurrentStage != null) && (PortalToGame.CurrentStage.assetBundle != null))
                {
                    return true;
                }
                // Event stages are only marked shown, never confirmed, so the same notice can
                // start the stage again later. startEventStage takes over once the bundle arrives.
                PlayerData.setNoticeValue(this._detail.timestamp, "isShown", 1);
                Networks.Instance().loadAssetBundle(this._detail.eventStageName, this._detail.eventStageVersion, new Action<string, AssetBundle>(this.startEventStage));
            }
            else
            {
                // The notice is marked confirmed locally before the reward is given, so a second
                // confirm returns false instead of paying twice. The server is told separately,
                // and its reply is not checked.
                PlayerData.setNoticeValue(this._detail.timestamp, "isConfirmed", 1);
                Networks.Instance().confirmNotice(this._detail.timestamp);
                switch (type)
                {
                    case NoticeType.NOREWARD:
                    {
                        break;
                    }
                    case NoticeType.REWARD_DIA:
                    {
                        // rewardCount stays 0 when the notice had no count field.
                        this._selectStage.addDiamonds(this._detail.rewardCount, Platform.AddDiamondsChannel.BYNOTICEREWARD, 0, string.Empty);
                        break;
                    }
                    case NoticeType.REWARD_COIN:
                    {
                        SoundManager.Instance().play(SoundManager.Instance().soundBuyCoins);
                        this._selectStage.addVillageCoins(this._detail.rewardCount, Platform.AddCoinsChannel.BYNOTICEREWARD);
                        break;
                    }
                    case NoticeType.REWARD_BOOST:
                    {
                        this._selectStage.addBoosts(this._detail.rewardItem, this._detail.rewardCount, Platform.AddBoostChannel.BYNOTICEREWARD);
                        break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Reloads isShown and isConfirmed from PlayerData on every call, so the flags reflect
        /// confirm calls made since parsing.
        /// </summary>
        public Detail getDetail()
        {
            if (this._detail == null)
            {
                return null;
            }
            this._detail.isShown = PlayerData.getNoticeValue(this._detail.timestamp, "isShown") == 1;
            this._detail.isConfirmed = PlayerData.getNoticeValue(this._detail.timestamp, "isConfirmed") == 1;
            return this._detail;
        }

        public void onGetLatestNotice(string text)
        {
            // Replies that arrive after leaving the select screen, or that are an empty JSON
            // array, are ignored and leave the state untouched.
            if ((ManagerScript.This.CurrentScene == ManagerScript.Scene.SELECTSTAGE) && (text != "[]"))
            {
                try
                {
                    JsonReader reader = new JsonReader(text);
                    JsonData list = JsonMapper.ToObject(reader);
                    if ((list == null) || (list.Count < 1))
                    {
                    }
                    else
                    {
                        // Only the first element of the array is used.
                        JsonData noticeJson = list[0];
                        // timestamp, end, type and text are required; a notice missing any of them
                        // is skipped without clearing an earlier one.
                        if (noticeJson.Keys.Contains("timestamp"))
                        {
                            if (noticeJson.Keys.Contains("end"))
                            {
                                if (noticeJson.Keys.Contains("type"))
                                {
                                    if (noticeJson.Keys.Contains("text"))
                                    {
                                        int type = (int) noticeJson["type"];
                                        // Rejects type 0 and any type above the number of
                                        // NoticeType names, which is 5.
                                        if ((type != 0) && (type <= Enum.GetNames(typeof(NoticeType)).Length))
                                        {
                                            this._detail = new Detail();
                                            this._detail.timestamp = (long) noticeJson["timestamp"];
                                            this._detail.endTimestamp = (long) noticeJson["end"];
                                            this._detail.type = type;
                                            this._detail.text = (string) noticeJson["text"];
                                            // Optional fields keep their defaults (null or 0) when
                                            // absent.
                                            if (noticeJson.Keys.Contains("icon"))
                                            {
                                                this._detail.icon = (string) noticeJson["icon"];
                                            }
                                            if (noticeJson.Keys.Contains("item"))
                                            {
                                                this._detail.rewardItem = (string) noticeJson["item"];
                                            }
                                            if (noticeJson.Keys.Contains("count"))
                                            {
                                                this._detail.rewardCount = (int) noticeJson["count"];
                                            }
                                            if (noticeJson.Keys.Contains("date"))
                                            {
                                                this._detail.date = (string) noticeJson["date"];
                                            }
                                            if (noticeJson.Keys.Contains("periodText"))
                                            {
                                                this._detail.periodText = (string) noticeJson["periodText"];
                                            }
                                            if (noticeJson.Keys.Contains("stageName"))
                                            {
                                                this._detail.eventStageName = (string) noticeJson["stageName"];
                                            }
                                            if (noticeJson.Keys.Contains("stageVersion"))
                                            {
                                                this._detail.eventStageVersion = (int) noticeJson["stageVersion"];
                                            }
                                            if (noticeJson.Keys.Contains("limit"))
                                            {
                                                this._detail.limit = (int) noticeJson["limit"];
                                            }
                                            if (noticeJson.Keys.Contains("confCount"))
                                            {
                                                this._detail.confCount = (int) noticeJson["confCount"];
                                            }
                                            if (type == (int) NoticeType.EVENT_STAGE)
                                            {
                                                // While an event stage bundle is loaded, the parsed
                                                // notice stays in _detail but is not published as
                                                // CurrentNotice.
                                                if ((PortalToGame.CurrentStage != null) && (PortalToGame.CurrentStage.assetBundle != null))
                                                {
                                                    return;
                                                }
                                                // The notice is parked and _detail cleared, so
                                                // getDetail returns null until the stage info
                                                // arrives. readNoticeMoreForEventStage checks that
                                                // _detail is still null before publishing.
                                                this._detailWaitingForStageInfo = this._detail;
                                                this._detail = null;
                                                Networks.Instance().loadAssetBundle(this._detailWaitingForStageInfo.eventStageName, this._detailWaitingForStageInfo.eventStageVersion, new Action<string, AssetBundle>(this.readNoticeMoreForEventStage));
                                            }
                                            else
                                            {
                                                CurrentNotice = this._detail;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Any exception while reading or casting the JSON drops the notice.
                    this._detail = null;
                }
            }
        }

        /// <summary>
        /// Reads the stage's goal and id from the downloaded bundle, then releases the bundle; the
        /// stage itself is downloaded again when the player confirms.
        /// </summary>
        private void readNoticeMoreForEventStage(string fileName, AssetBundle bundle)
        {
            if (bundle != null)
            {
                TextAsset asset = bundle.LoadAsset<TextAsset>("Assets/Resources/" + fileName + "/stage.json");
                // Unload(false) frees the bundle but keeps assets already loaded from it, so the
                // TextAsset stays usable below.
                bundle.Unload(false);
                if (asset != null)
                {
                    // Publishes only if the player is still on the select screen, the notice is
                    // still parked and no other notice has taken its place.
                    if ((ManagerScript.This.CurrentScene == ManagerScript.Scene.SELECTSTAGE) && ((this._detailWaitingForStageInfo != null) && (this._detail == null)))
                    {
                        JsonData data = LevelSerializer.loadJsonFile(asset);
                        // A stage built for a different level version leaves the notice parked and
                        // never shown.
                        if ((data != null) && (((string) data["config"]["version"]) == Common.levelVersion))
                        {
                            this._detailWaitingForStageInfo.eventStageTargetType = (string) data["config"]["goal"]["type"];
                            this._detailWaitingForStageInfo.eventStageTargetName = (string) data["config"]["goal"]["targetName"];
                            this._detailWaitingForStageInfo.eventStageID = (string) data["config"]["name"];
                            this._detail = this._detailWaitingForStageInfo;
                            this._detailWaitingForStageInfo = null;
                            CurrentNotice = this._detail;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Receives the bundle requested by confirm. On every path that does not hand it to
        /// PortalToGame, it unloads the bundle so it does not stay loaded.
        /// </summary>
        private void startEventStage(string fileName, AssetBundle bundle)
        {
            if (bundle != null)
            {
                // If the player left the select screen during the download, the stage is not
                // started.
                if (ManagerScript.This.CurrentScene != ManagerScript.Scene.SELECTSTAGE)
                {
                    bundle.Unload(false);
                }
                else
                {
                    TextAsset asset = bundle.LoadAsset<TextAsset>("Assets/Resources/" + fileName + "/stage.json");
                    if (asset != null)
                    {
                        // When goToEventStage accepts, the bundle stays loaded for the portal to
                        // use.
                        if (!this._selectStage.PortalToGame.goToEventStage(fileName, bundle))
                        {
                            bundle.Unload(false);
                        }
                    }
                    else
                    {
                        bundle.Unload(false);
                        Debug.Log("Error : no stage");
                    }
                }
            }
        }

        /// <summary>
        /// Parsed notice data. Server fields are filled in onGetLatestNotice, the eventStage goal
        /// fields in readNoticeMoreForEventStage, and isShown and isConfirmed in getDetail.
        /// </summary>
        public class Detail
        {
            /// <summary>
            /// Identifies the notice in PlayerData keys and in confirm and count requests.
            /// </summary>
            public long timestamp;
            /// <summary>
            /// End time in Unix milliseconds, since checkExpired divides it by 1000.
            /// </summary>
            public long endTimestamp;
            public string text;
            public string icon;
            public int duration;
            public int type;
            public string rewardItem;
            public int rewardCount;
            public string date;
            public string eventStageName;
            public int eventStageVersion;
            public string eventStageTargetType;
            public string eventStageTargetName;
            public string eventStageID;
            public string periodText;
            public int limit;
            /// <summary>
            /// The server's count of confirmations, updated by Networks.getConfirmCount.
            /// </summary>
            public int confCount;
            public bool isShown;
            public bool isConfirmed;
        }

        /// <summary>
        /// Values match the raw "type" numbers from the server; starting at 1 leaves 0 invalid.
        /// </summary>
        public enum NoticeType
        {
            NOREWARD = 1,
            REWARD_DIA = 2,
            REWARD_COIN = 3,
            REWARD_BOOST = 4,
            EVENT_STAGE = 5
        }
    }
}
