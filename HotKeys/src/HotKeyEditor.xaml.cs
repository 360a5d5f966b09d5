/*
 * WPF user control that keeps its HotKeyDescription in a dependency property, so bindings and
 * styles reach it through the property system.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace HotKeys
{
   public partial class HotKeyEditor : UserControl
   {
      /// <summary>
      /// The registered name matches the wrapper property below, which XAML relies on to find it.
      /// </summary>
      public static DependencyProperty HotKeyProperty =
         DependencyProperty.Register("HotKeyDescription", typeof (HotKeyDescription),
            typeof (HotKeyEditor));

      private readonly KeyConverter _converter = new KeyConverter();

      public HotKeyEditor()
      {
         InitializeComponent();
      }

      public HotKeyDescription HotKeyDescription
      {
         get { return (HotKeyDescription) GetValue(HotKeyProperty); }
         set { SetValue(HotKeyProperty, value); }
      }
   }
}
