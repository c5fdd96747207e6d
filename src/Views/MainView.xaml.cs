using System;
using System.Windows;
using System.Windows.Controls;
using Pridevo.HttpTransfer.Gui.ViewModels;
using MahApps.Metro.Controls;
using CommunityToolkit.Mvvm.DependencyInjection;

namespace Pridevo.HttpTransfer.Gui.Views
{
	/// <summary>
	///   Interaction logic for MainView.xaml
	/// </summary>
	public partial class MainView : MetroWindow
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="MainView" /> class.
		/// </summary>
		public MainView()
		{
			// In the designer only the XAML is built, so no view model is resolved and no data
			// load is hooked.
			if (DesignerHelper.IsInDesignMode)
			{
        this.InitializeComponent();
        return;
			}

			// Set before InitializeComponent so bindings resolve against the view model from the
			// start.
			this.DataContext = Ioc.Default.GetRequiredService<MainViewModel>();

			this.Loaded += OnLoaded;
			this.InitializeComponent();
		}

    public MainViewModel ViewModel => (MainViewModel)this.DataContext;

    private async void OnLoaded(object sender, RoutedEventArgs e)
    {
      await this.ViewModel.InitializeAsync();
    }
  }
}
