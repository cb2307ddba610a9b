/*
 * A modal settings dialog offers a language choice, a list of current removable drives and an
 * exception list. Register and Remove move entries into and out of the exception list. OK saves
 * the settings and then the exception list before closing, and Cancel closes without saving.
 * Loading the form calls ReadyForm.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace RemoveRemovableD2
{
	public partial class Option : Form
	{
		/// <summary>
		/// base.Dispose(true) runs in finally so disposal finishes even if components throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					DisposeComponents();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
        }

		private  Panel PanelBottum;
		private  Panel PanelTop;
		private  Button ButtonCancel;
		private  Button ButtonOK;
		private  Label LabelLanguage;
		private  ComboBox ComboBoxLanguage;
		private  Label LabelDriveList;
		private  CheckedListBox CheckedListBoxDriveList;
		private  Label LabelExcepList;
		private  CheckedListBox CheckedListBoxExcep;
		private  Button ButtonRegist;
		private  Button ButtonRemove;
		private  Container components;

		public  Option()
		{
			System.Boolean initialized;
			initialized=false;
			try
			{
				InitializeComponent();
				initialized=true;
			}
			finally
			{
				if ( !(initialized))
				{
					base.Dispose(true);
				}
            }

        }

		private void DisposeComponents()
		{
			if ( ! (components==null))
			{
				components.Dispose();
			}
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources;
			resources=new ComponentResourceManager(typeof( Option ));
			PanelBottum=new Panel();
			ButtonCancel=new Button();
			ButtonOK=new Button();
			PanelTop=new Panel();
			ButtonRemove=new Button();
			ButtonRegist=new Button();
			CheckedListBoxExcep=new CheckedListBox();
			LabelExcepList=new Label();
			CheckedListBoxDriveList=new CheckedListBox();
			LabelDriveList=new Label();
			ComboBoxLanguage=new ComboBox();
			LabelLanguage=new Label();
			PanelBottum.SuspendLayout();
			PanelTop.SuspendLayout();
			SuspendLayout();
			PanelBottum.Controls.Add( ButtonCancel);
			PanelBottum.Controls.Add( ButtonOK);
			PanelBottum.Dock  =DockStyle.Bottom;
			PanelBottum.Location  =new Point( 0, 308);
			PanelBottum.Name  ="PanelBottum";
			PanelBottum.Size  =new Size( 345, 51);
			PanelBottum.TabIndex  =0;
			ButtonCancel.Location  =new Point( 244, 9);
			ButtonCancel.Name  ="ButtonCancel";
			ButtonCancel.Size  =new Size( 80, 30);
			ButtonCancel.TabIndex  =1;
			ButtonCancel.Text  ="キャンセル";
			ButtonCancel.UseVisualStyleBackColor  =true;
			ButtonCancel.Click  +=new  EventHandler (ButtonCancel_Click);

			ButtonOK.Location  =new Point( 144, 9);
			ButtonOK.Name  ="ButtonOK";
			ButtonOK.Size  =new Size( 80, 30);
			ButtonOK.TabIndex  =0;
			ButtonOK.Text  ="OK";
			ButtonOK.UseVisualStyleBackColor  =true;
			ButtonOK.Click  +=new  EventHandler (ButtonOK_Click);

			PanelTop.Controls.Add( ButtonRemove);
			PanelTop.Controls.Add( ButtonRegist);
			PanelTop.Controls.Add( CheckedListBoxExcep);
			PanelTop.Controls.Add( LabelExcepList);
			PanelTop.Controls.Add( CheckedListBoxDriveList);
			PanelTop.Controls.Add( LabelDriveList);
			PanelTop.Controls.Add( ComboBoxLanguage);
			PanelTop.Controls.Add( LabelLanguage);
			PanelTop.Dock  =DockStyle.Fill;
			PanelTop.Location  =new Point( 0, 0);
			PanelTop.Name  ="PanelTop";
			PanelTop.Size  =new Size( 345, 308);
			PanelTop.TabIndex  =1;
			ButtonRemove.Location  =new Point( 223, 149);
			ButtonRemove.Name  ="ButtonRemove";
			ButtonRemove.Size  =new Size( 55, 35);
			ButtonRemove.TabIndex  =7;
			ButtonRemove.Text  ="解除";
			ButtonRemove.UseVisualStyleBackColor  =true;
			ButtonRemove.Click  +=new  EventHandler (ButtonRemove_Click);

			ButtonRegist.Location  =new Point( 65, 149);
			ButtonRegist.Name  ="ButtonRegist";
			ButtonRegist.Size  =new Size( 55, 35);
			ButtonRegist.TabIndex  =6;
			ButtonRegist.Text  ="登録";
			ButtonRegist.UseVisualStyleBackColor  =true;
			ButtonRegist.Click  +=new  EventHandler (ButtonRegist_Click);

			CheckedListBoxExcep.FormattingEnabled  =true;
			CheckedListBoxExcep.HorizontalScrollbar  =true;
			CheckedListBoxExcep.Location  =new Point( 23, 211);
			CheckedListBoxExcep.Name  ="CheckedListBoxExcep";
			CheckedListBoxExcep.Size  =new Size( 301, 74);
			CheckedListBoxExcep.TabIndex  =5;
			LabelExcepList.AutoSize  =true;
			LabelExcepList.Location  =new Point( 21, 196);
			LabelExcepList.Name  ="LabelExcepList";
			LabelExcepList.Size  =new Size( 53, 12);
			LabelExcepList.TabIndex  =4;
			LabelExcepList.Text  ="除外リスト";
			CheckedListBoxDriveList.FormattingEnabled  =true;
			CheckedListBoxDriveList.HorizontalScrollbar  =true;
			CheckedListBoxDriveList.Location  =new Point( 23, 68);
			CheckedListBoxDriveList.Name  ="CheckedListBoxDriveList";
			CheckedListBoxDriveList.Size  =new Size( 301, 74);
			CheckedListBoxDriveList.TabIndex  =3;
			LabelDriveList.AutoSize  =true;
			LabelDriveList.Location  =new Point( 21, 53);
			LabelDriveList.Name  ="LabelDriveList";
			LabelDriveList.Size  =new Size( 129, 12);
			LabelDriveList.TabIndex  =2;
			LabelDriveList.Text  ="現在のリムーバブルメディア";
			ComboBoxLanguage.FormattingEnabled  =true;
			ComboBoxLanguage.Items.AddRange( new  object[]{"日本語","English"});
			ComboBoxLanguage.Location  =new Point( 97, 12);
			ComboBoxLanguage.Name  ="ComboBoxLanguage";
			ComboBoxLanguage.Size  =new Size( 157, 20);
			ComboBoxLanguage.TabIndex  =1;
			ComboBoxLanguage.Text  ="日本語";
			LabelLanguage.AutoSize  =true;
			LabelLanguage.Location  =new Point( 21, 15);
			LabelLanguage.Name  ="LabelLanguage";
			LabelLanguage.Size  =new Size( 29, 12);
			LabelLanguage.TabIndex  =0;
			LabelLanguage.Text  ="言語";
			AutoScaleDimensions  =new SizeF(6.0F, 12.0F);
			AutoScaleMode  =AutoScaleMode.Font;
			ClientSize  =new Size( 345, 359);
			Controls.Add( PanelTop);
			Controls.Add( PanelBottum);
			Icon  =(System.Drawing.Icon) resources.GetObject( "$this.Icon" );
			Name  ="Option";
			Text  ="オプション";
			Load  +=new  EventHandler (Option_Load);
			PanelBottum.ResumeLayout(false);
			PanelTop.ResumeLayout(false);
			PanelTop.PerformLayout();
			ResumeLayout(false);
        }


		private void Option_Load( System.Object sender, System.EventArgs e)
		{
			ReadyForm();
        }


		private void ButtonCancel_Click( System.Object sender, System.EventArgs e)
		{
			Close();
        }


		/// <summary>
		/// Saving completes before Close, so FormMain's reload after ShowDialog returns sees the
		/// new exception list.
		/// </summary>
		private void ButtonOK_Click( System.Object sender, System.EventArgs e)
		{
			SaveSettings();
            SaveExcepList();
            Close();
        }


		private void ButtonRegist_Click( System.Object sender, System.EventArgs e)
		{
			RegistExcepList();
        }


		/// <summary>
		/// Each removal shifts CheckedItems, so i steps back and the count is re-read, and index 0
		/// is removed until none are checked. With 3 checked, the count goes 3, 2, 1, 0 and the
		/// loop ends.
		/// </summary>
		private void ButtonRemove_Click( System.Object sender, System.EventArgs e)
		{
			Int32 i;
			Int32 checkedCount;
			checkedCount=CheckedListBoxExcep.CheckedItems.Count;

			for (i=0;i<checkedCount;i++)
			{
				CheckedListBoxExcep.Items.Remove( CheckedListBoxExcep.CheckedItems[i]);
				checkedCount=CheckedListBoxExcep.CheckedItems.Count;
				i-=1;


			}
        }

	}
}
