/*
 * Computes popup sizes once, at construction. Tiny and Small are fixed squares. The other sizes
 * are fractions of the main display, converted from pixels to device-independent units by dividing
 * by density, so they don't follow later display changes.
 */
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;

namespace NorneLin.Models;
public class PopupSizeConstants
{
	public PopupSizeConstants(IDeviceDisplay deviceDisplay)
	{
		Tiny = new Size(width: 100, height: 100);
		Small = new Size(width: 300, height: 300);

		// Example: a 1080x2400 px display at density 2.5 is 432x960 units, so Medium is 302.4x576.
		Medium = new Size(width: (0.7 * (deviceDisplay.MainDisplayInfo.Width / deviceDisplay.MainDisplayInfo.Density)), height: (0.6 * (deviceDisplay.MainDisplayInfo.Height / deviceDisplay.MainDisplayInfo.Density)));
		Large = new Size(width: (0.9 * (deviceDisplay.MainDisplayInfo.Width / deviceDisplay.MainDisplayInfo.Density)), height: (0.8 * (deviceDisplay.MainDisplayInfo.Height / deviceDisplay.MainDisplayInfo.Density)));
		WideMedium = new Size(width: (0.9 * (deviceDisplay.MainDisplayInfo.Width / deviceDisplay.MainDisplayInfo.Density)), height: (0.5 * (deviceDisplay.MainDisplayInfo.Height / deviceDisplay.MainDisplayInfo.Density)));

		// bottom sheet
		BottomSheet = new Size(width: 1.0 * (deviceDisplay.MainDisplayInfo.Width / deviceDisplay.MainDisplayInfo.Density), height: 390);
	}

	public Size Tiny
	{
		get;
	}

	public Size Small
	{
		get;
	}

	public Size Medium
	{
		get;
	}

	public Size Large
	{
		get;
	}

	public Size WideMedium
	{
		get;
	}

	public Size BottomSheet
	{
		get;
	}

	/// <summary>
	/// Size is a struct, so setting Height on the copy leaves WideMedium itself unchanged, while
	/// the width stays 90% of the display.
	/// </summary>
	public Size GetWideForFixedHeight(double height)
	{
		var size = WideMedium;
		size.Height = height;
		return size;
	}
}
