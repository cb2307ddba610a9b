using System;
using System.IO;
using System.Windows.Forms;

namespace RemoveRemovableD2
{
	public partial class FormMain
	{
		private void ApplicationInitial()
		{
			Language=Option.LoadLanguage();
			if ( Language==1)
			{
				ButtonRefresh.Text  ="Refresh";
				ButtonEject.Text  ="Eject";
				ButtonSetting.Text  ="Settings";
				ButtonExit.Text  ="Exit";
				ToolStripMenuItemEject.Text  ="Eject";
				ToolStripMenuItemEjectSelected.Text  ="Eject selected";
				ToolStripMenuItemEjectAll.Text  ="Eject all";
				ToolStripMenuItemOption.Text  ="Settings";
				ToolStripMenuItemExit.Text  ="Exit";
			}
			LoadExceptionItem();
			RefreshRemovableMediaList();
		}


		/// <summary>
		/// ExceptionItem is made once; each call gives it the saved list anew.
		/// </summary>
		private unsafe void LoadExceptionItem()
		{
			std.NativeBuffer* loaded;
			String text;
			text="";
			if ( File.Exists( Option.ExcepListFile ))
			{
				text=File.ReadAllText( Option.ExcepListFile );
			}
			if ( ExceptionItem==null)
			{
				ExceptionItem=Module1.NewNativeBuffer( "" );
			}
			loaded=Module1.NewNativeBuffer( text );
			std.NativeBuffer.Assign( ExceptionItem, loaded );
			Module1.DeleteNativeBuffer( loaded, 3U );
		}


		/// <summary>
		/// Lists the removable drives anew in the window and in the tray's 取り外し submenu, whose
		/// items hold the device index as text in their Tag.
		/// </summary>
		private unsafe void RefreshRemovableMediaList()
		{
			Int32 i;
			ToolStripMenuItem item;
			if ( ! (DevicePointers==null))
			{
				Module1.DeleteDeviceArray( DevicePointers, 3U );
			}
			DevicePointers=Module1.NewDeviceArray( out RemovableMediaCount );
			CheckedListBox.Items.Clear();
			ToolStripMenuItemEject.DropDownItems.Clear();
			for (i=0;i<RemovableMediaCount;i++)
			{
				CheckedListBox.Items.Add( DeviceName( i ));
				item=new ToolStripMenuItem( DeviceName( i ));
				item.Tag  =i.ToString();
				ToolStripMenuItemEject.DropDownItems.Add( item );
			}
		}


		private  unsafe void ButtonEject_Click( System.Object sender, System.EventArgs e)
		{
			Int32 ejectResult;
			if ( CheckedListBox.CheckedIndices.Count==0)
			{
				return;
			}
			foreach (Int32 n in CheckedListBox.CheckedIndices)
			{
				ejectResult=Module1.EjectDevice(DevicePointers + n, ExceptionItem );
				if ( ejectResult==0)
				{
					ShowBalloonTip( n, false );
				}
				else if ( ejectResult==1)
				{
					ShowBalloonTip( n, true );
				}
			}
			RefreshRemovableMediaList();
		}


		/// <summary>
		/// Tells of drive n: removable now, or with failed, not removed. The status bar shows it
		/// too, since the balloon needs the tray icon, which is hidden while the window is up.
		/// </summary>
		private  void ShowBalloonTip( Int32 n, System.Boolean failed)
		{
			String message;
			if ( failed)
			{
				message=String.Format( Language==1 ? "{0} could not be removed." : "{0} を取り外せませんでした。", DeviceName( n ));
			}
			else
			{
				message=String.Format( Language==1 ? "{0} can now be removed safely." : "{0} を安全に取り外せます。", DeviceName( n ));
			}
			NotifyIcon.ShowBalloonTip( 3000, Text, message, failed ? ToolTipIcon.Error : ToolTipIcon.Info );
			ToolStripStatusLabel.Text  =message;
		}


		private  unsafe String DeviceName( Int32 n)
		{
			DeviceStructure* device;
			device=DevicePointers + n;
			return  device->Letter + ": " + new String( device->Label );
		}
	}
}
