// Stands in for the Extended WPF Toolkit's PropertyGrid: a plain list of the selected object's
// browsable properties, each edited as text through its TypeConverter.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit.PropertyGrid")]

namespace Xceed.Wpf.Toolkit.PropertyGrid
{
    /// <summary>
    /// Lists the public properties of SelectedObject with their values and writes edited values back.
    /// </summary>
    public class PropertyGrid : ScrollViewer
    {
        /// <summary>
        /// The object whose properties are shown; null shows nothing.
        /// </summary>
        public static readonly DependencyProperty SelectedObjectProperty = DependencyProperty.Register(
            "SelectedObject", typeof(object), typeof(PropertyGrid), new PropertyMetadata(null, OnSelectedObjectChanged));

        public PropertyGrid()
        {
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        }

        public object SelectedObject
        {
            get { return GetValue(SelectedObjectProperty); }
            set { SetValue(SelectedObjectProperty, value); }
        }

        private static void OnSelectedObjectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PropertyGrid)d).Build(e.NewValue);
        }

        /// <summary>
        /// Fills the grid with one row per browsable property: its name and a text box with its value.
        /// </summary>
        private void Build(object selected)
        {
            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            Content = grid;
            if (selected == null)
            {
                return;
            }
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(selected))
            {
                if (!property.IsBrowsable)
                {
                    continue;
                }
                int row = grid.RowDefinitions.Count;
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                TextBlock label = new TextBlock { Text = property.DisplayName, Margin = new Thickness(2), VerticalAlignment = VerticalAlignment.Center };
                Grid.SetRow(label, row);
                grid.Children.Add(label);

                TextBox box = new TextBox { Margin = new Thickness(2) };
                box.IsReadOnly = property.IsReadOnly || !property.Converter.CanConvertFrom(typeof(string));
                Grid.SetRow(box, row);
                Grid.SetColumn(box, 1);
                grid.Children.Add(box);
                ShowValue(box, property, selected);

                if (!box.IsReadOnly)
                {
                    PropertyDescriptor edited = property;
                    box.LostFocus += (sender, e) => Commit(box, edited, selected);
                    box.KeyDown += (sender, e) =>
                    {
                        if (e.Key == Key.Enter)
                        {
                            Commit(box, edited, selected);
                        }
                    };
                }
            }
        }

        private static void ShowValue(TextBox box, PropertyDescriptor property, object owner)
        {
            box.Text = property.Converter.ConvertToString(property.GetValue(owner));
        }

        /// <summary>
        /// Converts the text and sets it on the object; text that does not convert gives way to the old value.
        /// </summary>
        private static void Commit(TextBox box, PropertyDescriptor property, object owner)
        {
            try
            {
                property.SetValue(owner, property.Converter.ConvertFromString(box.Text));
            }
            catch (Exception)
            {
            }
            ShowValue(box, property, owner);
        }
    }
}
