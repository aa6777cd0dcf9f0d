/*
 * Builds a fixed-size panel that paints a banner image and overlays two small link buttons in a
 * PixelLayout. The docs link opens the help URL given to the constructor. The other link opens an
 * optional licence URL and can take extra click handlers. Each resize moves both links so their
 * right edges sit 10 pixels inside the panel's right edge.
 */
using System;
using TELSAZO.Grade.Language;
using TELSAZO.Grade.Utilities;
using Eto.Drawing;
using Eto.Forms;

// ReSharper disable AssignNullToNotNullAttribute

namespace TELSAZO.Grade.UI.Controls;

public class BannerWithOverlay : Panel
{
	private readonly Image _bannerImage;
	private readonly Drawable _drawable;
	private readonly LinkButton _helpLink;
	private readonly LinkButton _licenseLink;
	private readonly PixelLayout _layout;

	private readonly string _defaultHelpUrl;

	public BannerWithOverlay(Image bannerImage,
		string help_url = "https://docs.example/docs/about/",
		string license_url = null)
	{
		_bannerImage = bannerImage ?? throw new ArgumentNullException(nameof(bannerImage));
		_defaultHelpUrl = help_url;
		Size imageSize = _bannerImage.Size;

		// If the image reports a zero or negative size, a 400×80 area is used so the layout and
		// links still have room.
		if (imageSize.Width <= 0 || imageSize.Height <= 0)
		{
			// Fallback in case image failed to decode
			imageSize = new Size(400, 80);
		}

		_drawable = new Drawable
		{
			Size = imageSize,
			BackgroundColor = Colors.Transparent
		};

		_drawable.Paint += (_, e) => { e.Graphics.DrawImage(_bannerImage, 0f, 0f); };

		_helpLink = new LinkButton
		{
			Text = Strings.Docs,
			ToolTip = "docs.example",
			TextColor = Colors.Black,
			Font = new Font(SystemFont.Default, 8, FontDecoration.Underline),
			Command = new Command((_, __) => LinkUtilities.OpenUrl(_defaultHelpUrl))
		};

		_licenseLink = new LinkButton
		{
			Text = Strings.About,
			TextColor = Colors.Black,
			Font = new Font(SystemFont.Default, 8, FontDecoration.Underline)
		};
		// A null or blank licence URL leaves the link with no command. It then does only what
		// handlers attached through SetLicenseLinkHandler or LicenseLinkClicked do.
		if (!string.IsNullOrWhiteSpace(license_url))
		{
			_licenseLink.Command = new Command((_, __) => LinkUtilities.OpenUrl(license_url));
		}

		_layout = new PixelLayout
		{
			Size = imageSize
		};

		_layout.Add(_drawable, Point.Empty);
		// These positions hold only until the first SizeChanged. After that the handler places the
		// docs link at y 10 and the other link at y 55.
		_layout.Add(_helpLink, new Point(0, 10));
		_layout.Add(_licenseLink, new Point(0, 20));

		// For example, a 400-wide panel with a 60-wide link gives x = 400 − 60 − 10 = 330.
		SizeChanged += (_, __) =>
		{
			var helpX = Width - _helpLink.Width - 10;
			_layout.Move(_helpLink, new Point(helpX, 10));

			var licenceX = Width - _licenseLink.Width - 10;
			_layout.Move(_licenseLink, new Point(licenceX, 55));
		};

		Size = imageSize;
		Content = _layout;
	}

	public void SetLicenseLinkHandler(EventHandler<EventArgs> handler)
	{
		_licenseLink.Click += handler;
	}

	public event EventHandler<EventArgs> LicenseLinkClicked
	{
		add => _licenseLink.Click += value;
		remove => _licenseLink.Click -= value;
	}

	public void SetLicenseLinkText(string text) => _licenseLink.Text = text;
	public void SetLicenseLinkTextColour(Color colour) => _licenseLink.TextColor = colour;
	public void SetLicenseLinkTooltip(string tooltip) => _licenseLink.ToolTip = tooltip;
}
