/*
 * Lists every key binding held by the InputManager singleton in a read-only grid, one row per key
 * with the handler's method name and the key name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using SlimDXRenderSystem.Managers;
using SlimDXRenderSystem.Core;
using SlimDX.DirectInput;

namespace MeshBrowser
{
    /// <summary>
    /// Uses properties rather than fields because WPF binding paths such as {Binding Action}
    /// resolve only properties.
    /// </summary>
    struct KeyBinding
    {
        public string Action { get; set; }
        public string Key { get; set; }
        public KeyBinding(string a, string k) : this()
        {
            Action = a;
            Key = k;
        }
    }

    /// <summary>
    /// Interaction logic for SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : Window
    {
        public SettingsWindow()
        {
            InitializeComponent();

            // Construct list of keybindings and their command handlers for display in dataGrid
            List<KeyBinding> bindings = new List<KeyBinding>();
            foreach (Key k in Singleton<InputManager>.Instance.KeyClickActions.Keys)
            {
                // The Action column shows the delegate's Method.Name, so a handler named OnReset
                // appears as "OnReset"; a lambda would show its generated method name.
                bindings.Add(new KeyBinding(Singleton<InputManager>.Instance.KeyClickActions[k].Method.Name,k.ToString()));
            }
            // Held-key bindings are appended after the click bindings, so a key found in both
            // dictionaries gives two rows.
            foreach (Key k in Singleton<InputManager>.Instance.KeyIsPressedActions.Keys)
            {
                bindings.Add(new KeyBinding(Singleton<InputManager>.Instance.KeyIsPressedActions[k].Method.Name, k.ToString()));
            }
            dataGrid.ItemsSource = bindings.ToArray();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
