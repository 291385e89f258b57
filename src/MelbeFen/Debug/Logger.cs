/*
 * Keeps up to 60 recent timestamped log lines in a shared static buffer under a lock, and Text
 * joins them into one string, newest line first, rebuilding it only after AddLog has marked the
 * buffer dirty.
 */
using System.Collections.Generic;
using UnityEngine;
using MelbeFen.Controller;

namespace MelbeFen.Debug
{
	public class Logger
	{
		static private List<string> mLogBuffer = new List<string>(60);
		static private string mContent = "";
		static private bool mDirty = false;

		static public string Text
		{
			get
			{
				if (mDirty)
				{
					lock (mLogBuffer)
					{
						mContent = "";
						foreach (string s in mLogBuffer)
						{
							// Prepending each line puts the newest entry at the top.
							mContent = s + "\n" + mContent;
						}
					}
				}
				return mContent;
			}
		}

		// ログ追加
		static public void AddLog(string label, System.Object msg)
		{
			string s = System.DateTime.Now.ToString("[HH:mm:ss]") + "[" + label + "] " + msg.ToString();

			lock (mLogBuffer)
			{
				// With 60 entries already stored, the oldest is removed before adding, so the
				// count stays at 60 and the list never grows past its capacity.
				if (mLogBuffer.Count > mLogBuffer.Capacity - 1)
				{
					mLogBuffer.RemoveAt(0);
				}
				mLogBuffer.Add(s);
				mDirty = true;
			}
		}
	}
}
