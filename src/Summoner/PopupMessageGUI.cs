/*
 * Shows short texts as screen-anchored boxes through immediate-mode GUI and removes each one when
 * its lifetime runs out. NewMessage sizes a rectangle from the anchor and text length, appends it
 * to a shared list, and pushes earlier messages away from the edge. Update counts lifetimes down
 * each frame, and OnGUI draws whatever remains. Messages are accepted only between Awake and
 * application quit, and instance finds or creates the component.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Summoner
{
    public class PopupMessageGUI : MonoBehaviour
    {
        /// <summary>
        /// Oldest first: NewMessage appends, so the newest message is last and sits at its anchor
        /// edge.
        /// </summary>
        private List<Message> messages = new List<Message>();

        private bool _isTurnOn = false;

        void Awake()
        {
            _isTurnOn = true;
        }

        /// <summary>
        /// Update this instance.
        /// </summary>
        void Update()
        {
            if (messages.Count > 0)
            {
                // Stepping i back after RemoveAt stops the element that slid into slot i from
                // being skipped.
                for (int i = 0; i < messages.Count; i++)
                {
                    messages[i].lifeTime -= Time.deltaTime;
                    if (messages[i].lifeTime <= 0)
                    {
                        messages.RemoveAt(i);
                        i--;
                    }
                }
            }
        }

        #region 实例

        /// <summary>
        /// 创建一个新消息
        /// </summary>
        public void NewMessage(string content, Anchor anchor = Anchor.UpperLeft, float time = 3.0f)
        {
            // The text is logged even when popups are switched off.
            ULogger.Log(content);
            if(_isTurnOn)
            {
                // Boxes are 10 pixels wide per character and 30 tall. Centered anchors subtract
                // half the width with integer division: a 7-character text on an 801-pixel screen
                // starts at 400 - 35 = 365.
                switch(anchor)
                {
                    case Anchor.LowerLeft:
                        messages.Add(new Message()
                        {
                            rect = new Rect(0, Screen.height - 30, content.Length * 10, 30),
                            lifeTime = time,
                            content = content
                        });
                    break;
                    case Anchor.LowerCenter:
                        messages.Add(new Message()
                        {
                            rect = new Rect(Screen.width / 2 - content.Length * 10 / 2, Screen.height - 30, content.Length * 10, 30),
                            lifeTime = time,
                            content = content
                        });
                    break;
                    case Anchor.LowerRight:
                        messages.Add(new Message()
                        {
                            rect = new Rect(Screen.width - content.Length * 10, Screen.height - 30, content.Length * 10, 30),
                            lifeTime = time,
                            content = content
                        });
                    break;
                    case Anchor.UpperLeft:
                        messages.Add(new Message()
                        {
                            rect = new Rect(0, 0, content.Length * 10, 30),
                            lifeTime = time,
                            content = content
                        });
                    break;
                    case Anchor.UpperCenter:
                        messages.Add(new Message()
                        {
                            rect = new Rect(Screen.width / 2 - content.Length * 10 / 2, 0, content.Length * 10, 30),
                            lifeTime = time,
                            content = content
                        });
                    break;
                    case Anchor.UpperRight:
                        messages.Add(new Message()
                        {
                            rect = new Rect(Screen.width - content.Length * 10, 0, content.Length * 10, 30),
                            lifeTime = time,
                            content = content
                        });
                    break;
                }
                if (messages.Count > 1)
                {
                    // Each earlier message shifts by the height of the one after it, up for lower
                    // anchors and down for upper ones, using the new message's anchor for all of
                    // them. With three upper-left messages, the oldest ends at y 60, the next at
                    // 30 and the newest at 0.
                    for (int i = 1; i < messages.Count; i++)
                    {
                        switch(anchor)
                        {
                            case Anchor.LowerLeft:
                            case Anchor.LowerCenter:
                            case Anchor.LowerRight:
                                messages[i - 1].rect = new Rect(messages[i - 1].rect.x, 
                                    messages[i - 1].rect.y - messages[i].rect.height, 
                                    messages[i - 1].rect.width,
                                    messages[i - 1].rect.height);
                            break;
                            case Anchor.UpperLeft:
                            case Anchor.UpperCenter:
                            case Anchor.UpperRight:
                                messages[i - 1].rect = new Rect(messages[i - 1].rect.x,
                                    messages[i - 1].rect.y + messages[i].rect.height, 
                                    messages[i - 1].rect.width,
                                    messages[i - 1].rect.height);
                            break;
                        }
                    }
                }
            }
        }

        #endregion

        #region GUI 绘制信息
        
        /// <summary>
        /// Unity calls this for each GUI event, so a box is redrawn until Update removes its
        /// message.
        /// </summary>
        void OnGUI()
        {
            if (messages.Count > 0)
            {
                for (int i = 0; i < messages.Count; i++)
                {
                    GUI.Box(messages[i].rect,messages[i].content);
                }
            }
        }

        #endregion

        /// <summary>
        /// New messages stop and pending ones are dropped when the application quits.
        /// </summary>
        void OnApplicationQuit()
        {
            _isTurnOn = false;
            if (messages.Count > 0)
            {
                messages.Clear();
            }
        }

        #region 单例获得

        private static PopupMessageGUI _instance = null;

        public static PopupMessageGUI instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<PopupMessageGUI>();
                }

                if (_instance == null)
                {
                    // AddComponent runs the new component's Awake, which switches popups on.
                    _instance = new GameObject("PopupMessage").AddComponent<PopupMessageGUI>();
                }
                return _instance;

            }

        }
        #endregion
    }

    /// <summary>
    /// One popup: its screen rectangle, the seconds left counted down by Update, and its text.
    /// </summary>
    public class Message
    {
        public Rect rect;

        public float lifeTime;

        public string content;
    }
}
