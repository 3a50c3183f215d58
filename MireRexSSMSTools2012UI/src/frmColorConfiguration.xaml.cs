using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MireRex.SSMSTools2012.UI.Support;
using MireRex.SSMSTools2012.SaveFiles;

namespace MireRex.SSMSTools2012.UI
{
    /// <summary>
    /// Interaction logic for frmColorConfiguration.xaml: the rules that colour the script tabs by
    /// server, database and user.
    /// </summary>
    public partial class frmColorConfiguration : Window
    {
        private Microsoft.VisualStudio.Shell.Package _package;
        private WindowConditions _windowConditions = null;
        /// <summary>
        /// The rules being edited. Add, Edit and Remove change only this list and Edit puts a new
        /// rule in place of the old one, so the rules in use stay untouched until Save.
        /// </summary>
        private List<WindowCondition> _conditions = null;

        public frmColorConfiguration()
        {
            InitializeComponent();
        }

        private IServiceProvider ServiceProvider { get { return _package; } }

        /// <summary>
        /// Shows the dialog modally. Save gives the given instance the edited list, so the tab
        /// colouring, which holds the same instance, uses the new rules.
        /// </summary>
        public void StartWindow(ref WindowConditions WindowConditions, Microsoft.VisualStudio.Shell.Package Package, System.Drawing.Icon Icon)
        {
            _windowConditions = WindowConditions;
            _package = Package;
            this.Icon = IconConverter.ConvertToImageSorce(Icon, ServiceProvider);

            _conditions = new List<WindowCondition>(WindowConditions.Conditions);
            dgConditions.ItemsSource = _conditions;
            ShowCondition(new WindowCondition());

            this.ShowDialog();
        }

        private void ShowCondition(WindowCondition Condition)
        {
            txtServer.Text = Condition.Server;
            txtDatabase.Text = Condition.Database;
            txtUser.Text = Condition.User;
            cpBackgroundColor.SelectedColor = (Color)ColorConverter.ConvertFromString(Condition.BackgroundColor);
            cpTextColor.SelectedColor = (Color)ColorConverter.ConvertFromString(Condition.TextColor);
        }

        /// <summary>
        /// Returns the rule typed in the fields.
        /// </summary>
        private WindowCondition CreateCondition()
        {
            WindowCondition condition = new WindowCondition();

            condition.Server = txtServer.Text.Trim();
            condition.Database = txtDatabase.Text.Trim();
            condition.User = txtUser.Text.Trim();
            // Color.ToString gives the "#AARRGGBB" text that WindowCondition keeps.
            condition.BackgroundColor = cpBackgroundColor.SelectedColor.ToString();
            condition.TextColor = cpTextColor.SelectedColor.ToString();

            return condition;
        }

        private void dgConditions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (dgConditions.SelectedItem != null)
            {
                ShowCondition((WindowCondition)dgConditions.SelectedItem);
            }
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            _conditions.Add(CreateCondition());
            dgConditions.Items.Refresh();
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            int index = dgConditions.SelectedIndex;

            if (index < 0)
            {
                System.Windows.Forms.MessageBox.Show("Select the rule to edit.", "Warning", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
            }
            else
            {
                _conditions[index] = CreateCondition();
                dgConditions.Items.Refresh();
            }
        }

        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            if (dgConditions.SelectedIndex >= 0)
            {
                _conditions.RemoveAt(dgConditions.SelectedIndex);
                dgConditions.Items.Refresh();
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The list is replaced, never changed in place, because the tab colouring may be
                // reading the old one at the same moment.
                _windowConditions.Conditions = _conditions;
                _windowConditions.Save();
                this.Close();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
