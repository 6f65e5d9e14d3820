/*
 * Notice window telling the user the preparation has started; its single button only closes it.
 */
using System;
using System.Windows.Forms;
using AvControl.Templates;

namespace Inventaires
{
    public partial class PreparationDemarree : AvForm.VForm
    {
        public PreparationDemarree(): base()
        {
            this.InitializeComponent();
        }

        #region METHODES

        private void vButtonTemplate1_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        #endregion
    }
}
