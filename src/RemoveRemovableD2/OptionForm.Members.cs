using System;
using System.IO;
using System.Windows.Forms;

namespace RemoveRemovableD2
{
	public partial class Option
	{
		/// <summary>
		/// The saved language: 0 for 日本語, 1 for English, the index in ComboBoxLanguage.
		/// </summary>
		public static readonly String LanguageFile=Path.Combine( Application.StartupPath, "Language.txt" );
		/// <summary>
		/// The exclusion list: one volume label a line.
		/// </summary>
		public static readonly String ExcepListFile=Path.Combine( Application.StartupPath, "ExcepList.txt" );

		public static Int32 LoadLanguage()
		{
			if ( !File.Exists( LanguageFile ))
			{
				return  0;
			}
			return  Int32.Parse( File.ReadAllText( LanguageFile ));
		}


		public unsafe void SetDriveList( DeviceStructure* devices, Int32 count)
		{
			Int32 i;
			for (i=0;i<count;i++)
			{
				CheckedListBoxDriveList.Items.Add( new String( (devices + i)->Label ));
			}
		}


		public unsafe void LoadExcepItem( std.NativeBuffer* items)
		{
			CheckedListBoxExcep.Items.AddRange( Module1.ReadNativeBufferLines( items ));
		}


		private void ReadyForm()
		{
			ComboBoxLanguage.SelectedIndex  =LoadLanguage();
			if ( ComboBoxLanguage.SelectedIndex==1)
			{
				LabelLanguage.Text  ="Language";
				LabelDriveList.Text  ="Removable media now";
				LabelExcepList.Text  ="Exclusion list";
				ButtonRegist.Text  ="Add";
				ButtonRemove.Text  ="Remove";
				ButtonCancel.Text  ="Cancel";
				Text  ="Options";
			}
		}


		private void RegistExcepList()
		{
			foreach (Object item in CheckedListBoxDriveList.CheckedItems)
			{
				if ( !CheckedListBoxExcep.Items.Contains( item ))
				{
					CheckedListBoxExcep.Items.Add( item );
				}
			}
		}


		private void SaveSettings()
		{
			File.WriteAllText( LanguageFile, ComboBoxLanguage.SelectedIndex.ToString());
		}


		private void SaveExcepList()
		{
			String text;
			text="";
			foreach (Object item in CheckedListBoxExcep.Items)
			{
				text+=item + Environment.NewLine;
			}
			File.WriteAllText( ExcepListFile, text );
		}
	}
}
