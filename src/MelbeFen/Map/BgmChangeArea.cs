/*
 * A map area that switches the background music: prepare registers FileName with BgmMgr from
 * data/<FileName>.ogg, and execute_ later applies Volume and restarts that track on BgmMgr's first
 * audio source.
 */
using UnityEngine;

namespace MelbeFen.Map
{
	/// <summary>
	/// BGM変更エリア
	/// </summary>
	public class BgmChangeArea : MapAreaObjBase
	{
		public string FileName { get; set; } = "";
		public int Channel { get; set; }
		public float Volume { get; set; } = 1.0f;

		public BgmChangeArea(Vector3 pos, float size) : base(pos, size)
		{
			Color = new Color(0, 1, 0, 0.25f);
		}

		public override void prepare()
		{
			Sound.BgmMgr.instance.loadSound(FileName, "data/" + FileName + ".ogg");
		}

		protected override void execute_()
		{
			// The volume is set on every BgmMgr source, and stopSound and playSound do nothing for
			// a FileName that prepare never registered.
			Sound.BgmMgr.instance.setVolume(Volume);
			Sound.BgmMgr.instance.stopSound(FileName);
			Sound.BgmMgr.instance.playSound(FileName);
		}

		public override Util.Param getParam(string param, Util.Param set_val = null)
		{
			switch (param)
			{
			case "FileName":
				// A null set_val makes this a plain read; a value writes first and then returns
				// the new setting.
				if (set_val != null) FileName = set_val.StringValue;
				return new Util.Param(this.FileName);
			case "Channel":
				if (set_val != null) Channel = set_val.IntValue;
				return new Util.Param(this.Channel);
			case "Volume":
				if (set_val != null) Volume = set_val.FloatValue;
				return new Util.Param(this.Volume);
			default:
				return base.getParam(param, set_val);
			}
		}
	}
}
