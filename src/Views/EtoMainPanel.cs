using System;
using Rhino;
using Rhino.UI;
using Rhino.DocObjects;
using Rhino.Geometry;
using TELSAZO.Grade.Extensions;
using Eto.Forms;
using Rhino.Display;
using Eto.Drawing;
using System.ComponentModel;
using TELSAZO.Grade.Data;
using TELSAZO.Grade.Utilities;
using TELSAZO.Grade.Language;
using Eto;
using Panel = Eto.Forms.Panel;
using TELSAZO.Grade.UI.ViewModels;
using TELSAZO.Grade.UI.Controls;

namespace TELSAZO.Grade.Views
{
	/// <summary>
	/// This class should be small and simply be a container for a
	/// a <see cref="Panel"/> where all the contents and functionality resides
	/// in.
	/// </summary>
	[System.Runtime.InteropServices.Guid("B768112F-0758-4794-9745-23DFBA511A52")]
	public class EtoMainPanel : Panel, IPanel
	{
		/// <summary>
		/// Fixed sizes for panel controls; only the button height and padding are read in the shown
		/// code.
		/// </summary>
		private static int STD_CTL_WIDTH = 75;
		private static int STD_BUTTON_WIDTH = 150;
		private static int STD_BUTTON_HEIGHT = 30;
		private static int STD_PADDING = 5;

		private RhinoDoc doc;
		private MainPanelViewModel vm = new MainPanelViewModel();
		private BannerWithOverlay banner;
		private LinkButton lbExport2DFilePath;
		private Button btnExport2d = new Button
		{
			Text = "➜ " + Strings.Export2D, ToolTip = Strings.Export2dPrompt,
			Height = STD_BUTTON_HEIGHT
		};

		/// <summary>
		/// Returns the ID of this panel.
		/// </summary>
		public static Guid PanelId => typeof(EtoMainPanel).GUID;

		public EtoMainPanel(uint documentSerialNumber)
		{
			// grab the doc for command execution, etc
			doc = RhinoDoc.FromRuntimeSerialNumber(documentSerialNumber);

			// If the embedded banner image throws while loading, a blank 400x80 bitmap stands in
			// so the layout still has its top row.
			try
			{
				banner = new BannerWithOverlay(AssemblyResource.panel_banner, "https://help.vendor.example/docs/about/", null);
			}
			catch (Exception ex)
			{
				RhinoApp.WriteLine($"CalviVia: Banner failed to load: {ex.Message}");
				banner = new BannerWithOverlay(new Bitmap(400, 80, PixelFormat.Format32bppRgba),
					"https://help.vendor.example/docs/about/", null); 
			}

			// Must be set before the TextBinding below, which reads Export2DFilePath from this
			// DataContext.
			DataContext = vm;
			
			// Touching DocumentSettings here makes sure the plug-in's per-document settings exist
			// before the panel is built.
			_ = CalviViaPlugIn.Instance.DocumentSettings;

			banner.SetLicenseLinkText(CalviViaPlugIn.Instance.AssemblyInformationalVersion);

			//Handle license link clicks
			banner.LicenseLinkClicked += Banner_LicenseLinkClicked;

			// BUTTONS
			//sets the button commands
			btnExport2d.Command = new Command((_, __) => vm.RunExport2d());

			lbExport2DFilePath = new LinkButton
			{
				Text = "No file selected", 						   //Display Text
				ToolTip = vm.Export2DFilePath ?? "2d export path not set...", //Hover-over description
				Font = SystemFonts.Default(8),                         //Set font: Default font, size 8
				TextColor = Colors.Blue,                               //Make color blue to look like a link on the website
				Height = STD_BUTTON_HEIGHT
			};

			// bind the link text
			lbExport2DFilePath.TextBinding.BindDataContext(Binding.Property((MainPanelViewModel m) => m.Export2DFilePath).Convert(p => p ?? "Click export button to select export file"), DualBindingMode.OneWay);
			// The initializer tooltip is overwritten here with the raw path, which may be null;
			// VmOnPropertyChanged keeps it current afterwards.
			lbExport2DFilePath.ToolTip = vm.Export2DFilePath;
			
			vm.PropertyChanged += VmOnPropertyChanged;

			var layout1 = new DynamicLayout
			{
				DefaultPadding = new Padding(0, 0, 2, 2),
			};

			var layout2 = new DynamicLayout
			{
				DefaultPadding = new Padding(2)
			};

			var layout3 = new DynamicLayout
			{
				DefaultPadding = new Padding(2)
			};

			//Layout 1
			layout1.AddSeparateRow(banner);

			layout1.AddSeparateRow(lbExport2DFilePath);
			
			layout1.AddSeparateRow(btnExport2d);

			// A null row adds stretchable empty space, so the banner, link and button stay packed
			// at the top.
			layout1.AddSeparateRow((Control[])null);

			///////////////////// Layout 2 /////////////////////
			layout2.BeginVertical();

			layout2.AddSeparateRow((Control[])null);

			layout2.EndVertical();

			///////////////////// Layout 3 /////////////////////
			layout3.BeginVertical();

			layout3.AddSeparateRow((Control[])null);
			layout3.AddSeparateRow((Control[])null);
			layout3.AddSeparateRow((Control[])null);
			layout3.Add(null);

			// Used for some padding (10px) left and right side
			var subLayout = new StackLayout()
			{
				Padding = new Padding(10, 5),
				Items = { null }
			};

			layout3.Add(subLayout);

			layout3.EndVertical();

			var tblLayout1 = new TableLayout();
			tblLayout1.Rows.Add(new TableRow(layout3) { ScaleHeight = true });

			
			// Nested splitters give three stacked areas: layout1 at least 250 high, then layout2
			// at least 200 high, then layout3.
			var splitter2 = new Splitter
			{
				Panel1 = layout2,
				Panel2 = tblLayout1,
				Orientation = Orientation.Vertical,
				Panel1MinimumSize = 200,
				SplitterWidth = STD_PADDING
			};

			var splitter = new Splitter
			{
				Panel1 = layout1,
				Panel2 = splitter2,
				Orientation = Orientation.Vertical,
				Panel1MinimumSize = 250,
				SplitterWidth = STD_PADDING
			};

			Content = splitter;
		}
		
		//Fires when the About licence is clicked
		private void Banner_LicenseLinkClicked(object sender, EventArgs e)
		{
			// The dialog gets its parent from this panel control, because on Linux Rhino's main
			// window cannot act as the dialog parent.
			var dialog = new EtoAbout(doc);

			//On Linux Eto.Control has to be the DialogParent not Rhino.UI.MainWindow.
			dialog.ShowDialog(this);
		}

		/// <summary>
		/// Reads the document's stored export path again; returns early once the panel is disposed,
		/// because events can still arrive after the panel is torn down.
		/// </summary>
		internal void RefreshData(bool disable_then_reapply_events)
		{
			if (IsDisposed) return;
			vm.Export2DFilePath = CalviViaPlugIn.Instance.DocumentSettings.GetExport2dFilePath();
		}
		
		//Handler called when RhinoView is changed
		private void RhinoPageView_SetActive(object sender, ViewEventArgs e)
		{
			RefreshData(true);
		}

		void IPanel.PanelShown(uint documentSerialNumber, ShowPanelReason reason)
		{
			// Rhino sends panel events for every open document; this ignores events whose serial
			// number does not match the document this panel was built for.
			if (doc == null || documentSerialNumber != doc.RuntimeSerialNumber)
				return;
			
			if( reason == ShowPanelReason.Show || reason == ShowPanelReason.ShowOnDeactivate)
				RefreshData(true);
		}

		void IPanel.PanelHidden(uint documentSerialNumber, ShowPanelReason reason)
		{
		}

		void IPanel.PanelClosing(uint documentSerialNumber, bool onCloseDocument)
		{
		}


		private void VmOnPropertyChanged(object s, PropertyChangedEventArgs e)
		{
			// Only the export path matters here; it keeps the tooltip equal to the bound link
			// text.
			if (e.PropertyName == nameof(vm.Export2DFilePath))
			{
				lbExport2DFilePath.ToolTip = vm.Export2DFilePath;
			}
		}
	}
}
