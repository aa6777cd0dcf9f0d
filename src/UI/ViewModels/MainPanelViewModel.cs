using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TELSAZO.Grade.Extensions;
using Rhino;

namespace TELSAZO.Grade.UI.ViewModels;

internal class MainPanelViewModel : ViewModelBase
{
	public MainPanelViewModel()
	{
		// Reads the saved path once at construction; it changes again only through RunExport2d or
		// the setter.
		Export2DFilePath = CalviViaPlugIn.Instance.DocumentSettings.GetExport2dFilePath();
	}

	private string _export_2d_file_path;
	public string Export2DFilePath
	{
		get => _export_2d_file_path;
		set => SetField(ref _export_2d_file_path, value);
	}

	/// <summary>
	/// Executes the export 2D command with settings and updates the export file path.
	/// </summary>
	public void RunExport2d()
	{
		// The trailing _Enter accepts the command's defaults so it runs without prompting; the
		// path is then read again for whatever the export saved.
		RhinoApp.RunScript("_-DLGRExport2D _Enter", false);

		// Update the export file path
		Export2DFilePath = CalviViaPlugIn.Instance.DocumentSettings.GetExport2dFilePath();
	}
}

/// <summary>
/// Base for panel view models: raises PropertyChanged only when a value really changes, and raises
/// it for dependent properties too.
/// </summary>
public abstract class ViewModelBase : INotifyPropertyChanged
{
	private bool _isInitializing;
	public event PropertyChangedEventHandler PropertyChanged;

	/// <summary>
	/// Event handler for when a property value changes.
	/// </summary>
	/// <param name="name">The name of the property.</param>
	protected virtual void OnPropertyChanged([CallerMemberName] string name = null)
	{
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
	}

	/// <summary>
	/// Sets the field value and triggers the PropertyChanged event if the value has changed.
	/// </summary>
	/// <typeparam name="T">The type of the field.</typeparam>
	/// <param name="field">The reference to the field.</param>
	/// <param name="value">The new value.</param>
	/// <param name="propertyName">The name of the property.</param>
	/// <returns>True if the value has changed; otherwise, false.</returns>
	protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
	{
		// Equal values return false and raise no event, which stops feedback loops in two-way
		// bindings.
		if (EqualityComparer<T>.Default.Equals(field, value))
		{
			return false;
		}

		field = value;
		OnPropertyChanged(propertyName);
		return true;
	}

	/// <summary>
	/// Gets or sets a value indicating whether the panel is initializing or not.
	/// </summary>
	public bool IsInitializing
	{
		get => _isInitializing;
		set
		{
			if (_isInitializing == value)
			{
				return;
			}

			_isInitializing = value;
			OnPropertyChanged(nameof(IsInitializing));
			// IsInitialized and CanSave are derived from this flag and have no setters, so their
			// change events must be raised here.
			OnPropertyChanged(nameof(IsInitialized));
			OnPropertyChanged(nameof(CanSave)); // Needed for propagation before save is available
		}
	}

	/// <summary>
	/// Gets a value indicating whether the object is initialized or not.
	/// </summary>
	public bool IsInitialized => !_isInitializing;

	private bool _isBusy;
	public bool IsBusy
	{
		get => _isBusy;
		set
		{
			if (_isBusy == value)
			{
				return;
			}

			_isBusy = value;
			OnPropertyChanged(nameof(IsBusy));
			// CanSave depends on IsBusy, so binding to it needs this event.
			OnPropertyChanged(nameof(CanSave));
		}
	}

	public bool CanSave => IsInitialized && !IsBusy;
}
