/*
 * Loads the "TemplateDoll" doll after the base start, timing only the load and logging the elapsed
 * milliseconds under the "Tomoko" tag.
 */
using MelbeFen;
using System.Diagnostics;
using MelbeFen.Doll;
using MelbeFen.ToolBase;
using UnityEngine;

	public class TemplateDoll : DollObject {
		protected override void Start () {
			base.Start ();
			Stopwatch	sw	=	new Stopwatch();
		sw.Start();
		loadDoll( "TemplateDoll" );
		sw.Stop();
		LogWindow.AddLog( "Tomoko" , "LoadTime:" + sw.ElapsedMilliseconds  + "ms" );
		}
	}
