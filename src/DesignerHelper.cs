namespace Pridevo.HttpTransfer.Gui
{
  using System;
	using System.ComponentModel;
  using System.Resources;
	using System.Windows;

	/// <summary>
	///   The designer helper
	/// </summary>
	public static class DesignerHelper
	{
		/// <summary>
		/// The cached design mode flag
		/// </summary>
		private static bool? _isInDesignMode;

		/// <summary>
		///   Gets a value indicating whether this instance is in design mode.
		/// </summary>
		public static bool IsInDesignMode
		{
			get
			{
				if (_isInDesignMode.HasValue)
				{
					return _isInDesignMode.Value;
				}

				// This default is true inside the designer and false at runtime. It is read once
				// and cached.
				var prop = DependencyPropertyDescriptor.FromProperty(DesignerProperties.IsInDesignModeProperty, typeof(FrameworkElement));
				_isInDesignMode = (bool)prop.Metadata.DefaultValue;

				return _isInDesignMode.Value;
			}
		}

		/// <summary>
		/// Guards design-time-only code and throws at runtime.
		/// </summary>
		public static void ThrowIfNotInDesignMode()
		{
			if (!IsInDesignMode)
			{
				throw new InvalidOperationException("Operation is only allowed in design mode.");
			}
		}
	}
}
