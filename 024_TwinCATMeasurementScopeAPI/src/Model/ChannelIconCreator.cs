/*
 * Builds 32x32 channel icons that tint a resource tile with a channel colour, and caches them in a
 * shared dictionary keyed by colour and state. GetIcon returns the key through its ref parameter,
 * and callers pass that key to RemoveRef, which counts down and disposes the cached icon once no
 * references remain.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

namespace TwinCAT.Measurement.Scope.API.Model
{
	/// <summary>A channel icon creator</summary>
	public class ChannelIconCreator
	{
		/// <summary>
		/// Created lazily on first access, with no locking.
		/// </summary>
		public static ChannelIconCreator Instance
		{
			get
			{
				if (ChannelIconCreator._instance == null)
				{
					ChannelIconCreator._instance = new ChannelIconCreator();
				}
				return ChannelIconCreator._instance;
			}
		}

		public Icon GetIcon(Color color, bool enabled, bool visible, ref string Key)
		{
			// For example, Color.Red, enabled and not visible give the key "Color
			// [Red]_True_False".
			Key = color.ToString() + "_" + enabled.ToString() + "_" + visible.ToString();
			if (Key != null && ChannelIconCreator._knownIcons.ContainsKey(Key))
			{
				Icon icon = ChannelIconCreator._knownIcons[Key].Icon;
				try
				{
					// Reading Handle tests whether the cached icon can still be used; if it
					// throws, the entry is dropped and a new icon is drawn below.
					IntPtr handle = icon.Handle;
					ChannelIconCreator._knownIcons[Key].RefCount++;
					return Icon.FromHandle(icon.Handle);
				}
				catch
				{
					ChannelIconCreator._knownIcons.Remove(Key);
				}
			}
			using (Bitmap bitmap = new Bitmap(32, 32))
			{
				bitmap.SetResolution(96f, 96f);
				using (Graphics graphics = Graphics.FromImage(bitmap))
				{
					Bitmap image;

					// Disabled takes precedence over invisible when choosing the overlay tile.
					if (!enabled)
					{
						image = Properties.Resource.ChannelTileDisabled;
					}
					else if (!visible)
					{
						image = Properties.Resource.ChannelTileInvisible;
					}
					else
					{
						image = Properties.Resource.ChannelTile;
					}
					graphics.FillRectangle(new SolidBrush(color), 0, 0, 32, 32);
					graphics.DrawImage(image, new Point(0, 0));
					Icon icon2 = Icon.FromHandle(bitmap.GetHicon());
					Icon icon3 = (Icon)icon2.Clone();
					ChannelIconCreator._knownIcons.Add(Key, new IconRef(icon3));
					// The cache keeps the clone, so the handle from GetHicon is released here.
					Scope2.Tools.IconHelper.DestroyIcon(icon2.Handle);
					return Icon.FromHandle(icon3.Handle);
				}
			}
		}

		public void RemoveRef(string Key)
		{
			if (ChannelIconCreator._knownIcons.ContainsKey(Key))
			{
				ChannelIconCreator._knownIcons[Key].RefCount--;
				if (ChannelIconCreator._knownIcons[Key].RefCount <= 0)
				{
					try
					{
						ChannelIconCreator._knownIcons[Key].Icon.Dispose();
					}
					finally
					{
						ChannelIconCreator._knownIcons.Remove(Key);
					}
				}
			}
		}
		private ChannelIconCreator()
		{
			// Replaces the static dictionary, so the cache is empty when the instance is created.
			ChannelIconCreator._knownIcons = new Dictionary<string, IconRef>();
		}

		private static ChannelIconCreator _instance;
		private static Dictionary<string, IconRef> _knownIcons = new Dictionary<string, IconRef>();
	}
}
