/*
 * Hands out colors in a cycle through the list. After each full pass the brightness multiplier
 * grows by 0.11, so later rounds give scaled variants of the same colors.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
namespace TwinCAT.Measurement.Scope.API.Model {
	public class ColorList : List<Color> {
		private int _currentColor;
		private double _multiplierValue = 1;
		private double _multiplierDifference = 0.11;
		public ColorList()
		{
			_currentColor = 0;
		}
		
		/// <summary>
		/// Computes the color GetColor returned last, without changing any state. When the index
		/// wraps below zero it uses the lowered multiplier, clamped to at least 1.
		/// </summary>
		public Color GetPreviousColor()
		{
			if (this.Count > 0)
			{
				int tempCurrentColor = _currentColor - 1;
				double tempMultiplier = _multiplierValue;
				if (tempCurrentColor < 0)
				{
					tempCurrentColor = this.Count - 1;
					tempMultiplier -= _multiplierDifference;
					if (tempMultiplier < 1)
					{
						tempMultiplier = 1;
					}
				}
				// Channels wrap modulo 256 instead of saturating. In the third round (multiplier
				// 1.22), a red of 250 gives 305, which becomes 49.
				int R = (int)((double)this[tempCurrentColor].R * tempMultiplier) % 256;
				int G = (int)((double)this[tempCurrentColor].G * tempMultiplier) % 256;
				int B = (int)((double)this[tempCurrentColor].B * tempMultiplier) % 256;
				return Color.FromArgb(R, G, B);
			}
			return Color.Empty;
		}
		
		public Color GetColor()
		{
			if (this.Count > 0)
			{
				int R = (int)((double)this[_currentColor].R * _multiplierValue) % 256;
				int G = (int)((double)this[_currentColor].G * _multiplierValue) % 256;
				int B = (int)((double)this[_currentColor].B * _multiplierValue) % 256;
				
				Color colorToReturn = Color.FromArgb(R, G, B);
				// Advancing happens after the color is built. Wrapping to index 0 is what raises
				// the multiplier for the next round.
				_currentColor++;
				if (_currentColor == this.Count)
				{
					_currentColor = 0;
					_multiplierValue += _multiplierDifference;
				}
				return colorToReturn;
			}
			return Color.Empty;
		}
		
		public void ResetColorList()
		{
			_currentColor = 0;
			_multiplierValue = 1;
		}
	}
}
