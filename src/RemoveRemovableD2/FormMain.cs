/*
 * A tray-resident window lists removable media and ejects them through Module1's native routines.
 * The unmanaged DevicePointers array and the ExceptionItem buffer are shared by every eject
 * handler and by the settings dialog. Minimizing hides the window and shows the tray icon, and
 * restoring does the reverse. Closing only minimizes unless ApplicationTerminate has first freed
 * the native memory and set EndFlag, or Windows is shutting down. Loading the form calls
 * ApplicationInitial.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;

namespace RemoveRemovableD2
{
	public partial class FormMain : Form
	{
		/// <summary>
		/// Components are disposed first, and base.Dispose(true) sits in finally so the form is
		/// still torn down if a component throws; the finalizer path only calls the base.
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

		/// <summary>
		/// The eject handlers index this by pointer arithmetic, from 0 to RemovableMediaCount - 1;
		/// ApplicationTerminate frees it.
		/// </summary>
		public  unsafe DeviceStructure* DevicePointers;
		/// <summary>
		/// Passed to every EjectDevice call and to the Option dialog; LoadExceptionItem reloads it
		/// before and after that dialog.
		/// </summary>
		public  unsafe std.NativeBuffer* ExceptionItem;
        public  Int32 RemovableMediaCount;
		/// <summary>
		/// While false, FormClosing turns any close other than a Windows shutdown into a minimize.
		/// </summary>
		public  bool EndFlag;
		public  Int32 Language;
		private  IContainer components;
		private  NotifyIcon NotifyIcon;
		private  ContextMenuStrip ContextMenuStrip;
		private  ToolStripMenuItem ToolStripMenuItemExit;
		private  ToolStripSeparator toolStripSeparator1;
		private  ToolStripMenuItem ToolStripMenuItemEjectAll;
		private  ToolStripMenuItem ToolStripMenuItemEject;
		private  ToolStripSeparator toolStripSeparator2;
        private  ToolStripMenuItem ToolStripMenuItemEjectSelected;
		private  StatusStrip StatusStrip;
		private  Panel PanelBottum;
		private  Panel PanelTop;
		private  CheckedListBox CheckedListBox;
		private  Button ButtonRefresh;
		private  Button ButtonEject;
		private  Button ButtonSetting;
		private  Button ButtonExit;
		private  ToolStripStatusLabel ToolStripStatusLabel;
		private  ToolStripMenuItem ToolStripMenuItemOption;
		private  ToolStripSeparator toolStripSeparator3;

		/// <summary>
		/// If InitializeComponent throws, the partly built form is disposed before the exception
		/// propagates.
		/// </summary>
		public  FormMain()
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
			components=new Container();
			resources=new ComponentResourceManager(typeof( FormMain ));
			NotifyIcon=new NotifyIcon(components);
			// Mono's NotifyIcon(IContainer) does not join the container; unjoined, the icon is never
			// disposed, and its finalizer crashes or hangs the exit.
			components.Add( NotifyIcon );
			ContextMenuStrip=new ContextMenuStrip(components);
			ToolStripMenuItemEject=new ToolStripMenuItem();
			toolStripSeparator2=new ToolStripSeparator();
			ToolStripMenuItemEjectSelected=new ToolStripMenuItem();
			ToolStripMenuItemEjectAll=new ToolStripMenuItem();
			toolStripSeparator1=new ToolStripSeparator();
			ToolStripMenuItemOption=new ToolStripMenuItem();
			toolStripSeparator3=new ToolStripSeparator();
			ToolStripMenuItemExit=new ToolStripMenuItem();
			StatusStrip=new StatusStrip();
			ToolStripStatusLabel=new ToolStripStatusLabel();
			PanelBottum=new Panel();
			ButtonExit=new Button();
			ButtonSetting=new Button();
			ButtonEject=new Button();
			ButtonRefresh=new Button();
			PanelTop=new Panel();
			CheckedListBox=new CheckedListBox();
			ContextMenuStrip.SuspendLayout();
			StatusStrip.SuspendLayout();
			PanelBottum.SuspendLayout();
			PanelTop.SuspendLayout();
			SuspendLayout();
			NotifyIcon.ContextMenuStrip =ContextMenuStrip;
			NotifyIcon.Icon  =(System.Drawing.Icon) resources.GetObject( "NotifyIcon.Icon" );
			NotifyIcon.Text  ="RemoveRemovable";
			NotifyIcon.Visible  =true;
			NotifyIcon.Click  +=new  EventHandler (NotifyIcon_Click);
			NotifyIcon.DoubleClick  +=new  EventHandler (NotifyIcon_DoubleClick);
			ContextMenuStrip.Items.AddRange( new  ToolStripItem[]{ToolStripMenuItemEject,toolStripSeparator2,ToolStripMenuItemEjectSelected,ToolStripMenuItemEjectAll,toolStripSeparator1,ToolStripMenuItemOption,toolStripSeparator3,ToolStripMenuItemExit});
			ContextMenuStrip.Name  ="ContextMenuStrip";
			ContextMenuStrip.Size  =new Size( 149, 132);
			ToolStripMenuItemEject.Name  ="ToolStripMenuItemEject";
			ToolStripMenuItemEject.Size  =new Size( 148, 22);
			ToolStripMenuItemEject.Text  ="取り外し";
			ToolStripMenuItemEject.DropDownItemClicked  +=new  ToolStripItemClickedEventHandler (ToolStripMenuItemEject_DropDownItemClicked);
			toolStripSeparator2.Name  ="toolStripSeparator2";
			toolStripSeparator2.Size  =new Size( 145, 6);
			ToolStripMenuItemEjectSelected.Name  ="ToolStripMenuItemEjectSelected";
			ToolStripMenuItemEjectSelected.Size  =new Size( 148, 22);
			ToolStripMenuItemEjectSelected.Text  ="選択取り外し";
			ToolStripMenuItemEjectSelected.Click  +=new  EventHandler (ToolStripMenuItemEjectSelected_Click);

			ToolStripMenuItemEjectAll.Name  ="ToolStripMenuItemEjectAll";
			ToolStripMenuItemEjectAll.Size  =new Size( 148, 22);
			ToolStripMenuItemEjectAll.Text  ="全取り外し";
			ToolStripMenuItemEjectAll.Click  +=new  EventHandler (ToolStripMenuItemEjectAll_Click);

			toolStripSeparator1.Name  ="toolStripSeparator1";
			toolStripSeparator1.Size  =new Size( 145, 6);
			ToolStripMenuItemOption.Name  ="ToolStripMenuItemOption";
			ToolStripMenuItemOption.Size  =new Size( 148, 22);
			ToolStripMenuItemOption.Text  ="設定";
			ToolStripMenuItemOption.Click  +=new  EventHandler (ToolStripMenuItemOption_Click);

			toolStripSeparator3.Name  ="toolStripSeparator3";
			toolStripSeparator3.Size  =new Size( 145, 6);
			ToolStripMenuItemExit.Name  ="ToolStripMenuItemExit";
			ToolStripMenuItemExit.Size  =new Size( 148, 22);
			ToolStripMenuItemExit.Text  ="終了";
			ToolStripMenuItemExit.Click  +=new  EventHandler (ToolStripMenuItemExit_Click);

			StatusStrip.Items.AddRange( new  ToolStripItem[]{ToolStripStatusLabel});
			StatusStrip.Location  =new Point( 0, 240);
			StatusStrip.Name  ="StatusStrip";
			StatusStrip.Size  =new Size( 284, 22);
			StatusStrip.TabIndex  =1;
			StatusStrip.Text  ="StatusStrip";
			ToolStripStatusLabel.Name  ="ToolStripStatusLabel";
			ToolStripStatusLabel.Size  =new Size( 0, 17);
			PanelBottum.Controls.Add( ButtonExit);
			PanelBottum.Controls.Add( ButtonSetting);
			PanelBottum.Controls.Add( ButtonEject);
			PanelBottum.Controls.Add( ButtonRefresh);
			PanelBottum.Dock  =DockStyle.Bottom;
			PanelBottum.Location  =new Point( 0, 189);
			PanelBottum.Name  ="PanelBottum";
			PanelBottum.Size  =new Size( 284, 51);
			PanelBottum.TabIndex  =2;
			ButtonExit.Location  =new Point( 215, 5);
			ButtonExit.Name  ="ButtonExit";
			ButtonExit.Size  =new Size( 65, 40);
			ButtonExit.TabIndex  =3;
			ButtonExit.Text  ="終了";
			ButtonExit.UseVisualStyleBackColor  =true;
			ButtonExit.Click  +=new  EventHandler (ButtonExit_Click);

			ButtonSetting.Location  =new Point( 145, 5);
			ButtonSetting.Name  ="ButtonSetting";
			ButtonSetting.Size  =new Size( 65, 40);
			ButtonSetting.TabIndex  =2;
			ButtonSetting.Text  ="設定";
			ButtonSetting.UseVisualStyleBackColor  =true;
			ButtonSetting.Click  +=new  EventHandler (ButtonSetting_Click);

			ButtonEject.Location  =new Point( 75, 5);
			ButtonEject.Name  ="ButtonEject";
			ButtonEject.Size  =new Size( 65, 40);
			ButtonEject.TabIndex  =1;
			ButtonEject.Text  ="取り外し";
			ButtonEject.UseVisualStyleBackColor  =true;
			ButtonEject.Click  +=new  EventHandler (ButtonEject_Click);

			ButtonRefresh.Location  =new Point( 5, 5);
			ButtonRefresh.Name  ="ButtonRefresh";
			ButtonRefresh.Size  =new Size( 65, 40);
			ButtonRefresh.TabIndex  =0;
			ButtonRefresh.Text  ="更新";
			ButtonRefresh.UseVisualStyleBackColor  =true;
			ButtonRefresh.Click  +=new  EventHandler (ButtonRefresh_Click);

			PanelTop.Controls.Add( CheckedListBox);
			PanelTop.Dock  =DockStyle.Fill;
			PanelTop.Location  =new Point( 0, 0);
			PanelTop.Name  ="PanelTop";
			PanelTop.Size  =new Size( 284, 189);
			PanelTop.TabIndex  =3;
			CheckedListBox.Dock  =DockStyle.Fill;
			CheckedListBox.FormattingEnabled  =true;
			CheckedListBox.HorizontalScrollbar  =true;
			CheckedListBox.Location  =new Point( 0, 0);
			CheckedListBox.Name  ="CheckedListBox";
			CheckedListBox.Size  =new Size( 284, 186);
			CheckedListBox.TabIndex  =0;
			AutoScaleDimensions  =new SizeF(6.0F, 12.0F);
			AutoScaleMode  =AutoScaleMode.Font;
			ClientSize  =new Size( 284, 262);
			Controls.Add( PanelTop);
			Controls.Add( PanelBottum);
			Controls.Add( StatusStrip);
			Icon  =(System.Drawing.Icon) resources.GetObject( "$this.Icon" );
			Name  ="FormMain";
			ShowInTaskbar  =false;
			Text  ="RemoveRemovable";
			WindowState  =FormWindowState.Minimized;
			Load  +=new  EventHandler (FormMain_Load);
			FormClosing  +=new  FormClosingEventHandler (FormMain_FormClosing);
			Resize  +=new  EventHandler (FormMain_Resize);
			ContextMenuStrip.ResumeLayout(false);
			StatusStrip.ResumeLayout(false);
			StatusStrip.PerformLayout();
			PanelBottum.ResumeLayout(false);
			PanelTop.ResumeLayout(false);
			ResumeLayout(false);
			PerformLayout();
        }


		/// <summary>
		/// Each native block is freed only when non-null, with 3U passed to both deleters. The
		/// result is always true, so callers can use it to set EndFlag.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private unsafe System.Boolean ApplicationTerminate()
		{
			if ( ! (DevicePointers==null))
			{
				Module1.DeleteDeviceArray( DevicePointers, 3U );
			}
			if ( ! (ExceptionItem==null))
			{
				Module1.DeleteNativeBuffer( ExceptionItem, 3U );
			}
			return  true;
		}


		/// <summary>
		/// Freeing runs before Close, so FormClosing already sees EndFlag true and lets the close
		/// proceed.
		/// </summary>
		private  void ToolStripMenuItemExit_Click( System.Object sender, System.EventArgs e)
		{
			EndFlag = ApplicationTerminate() ;
			Close();
        }


		private  void NotifyIcon_Click( System.Object sender, System.EventArgs e)
		{
			RefreshRemovableMediaList();
        }


		/// <summary>
		/// The clicked item's Tag holds the device index as text: a Tag of "2" targets
		/// DevicePointers + 2, the third entry. A result of 0 or 1 shows a balloon with false or
		/// true, and any other result shows nothing.
		/// </summary>
		private  unsafe void ToolStripMenuItemEject_DropDownItemClicked( System.Object sender, ToolStripItemClickedEventArgs e)
		{
			Int32 ejectResult;
			Int32 n;
			n=Convert.ToInt32(e.ClickedItem.Tag.ToString());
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


		/// <summary>
		/// Every one of the RemovableMediaCount entries is tried, whatever earlier results were.
		/// </summary>
		private  unsafe void ToolStripMenuItemEjectAll_Click( System.Object sender, System.EventArgs e)
		{
			Int32 i;
			Int32 ejectResult;
			for (i=0;i<RemovableMediaCount;i++)
			{
				ejectResult=Module1.EjectDevice(DevicePointers + i, ExceptionItem );
				if ( ejectResult==0)
				{
					ShowBalloonTip( i, false );
				}
				else if ( ejectResult==1)
				{
					ShowBalloonTip( i, true );
				}

			}
        }


		private  void ToolStripMenuItemEjectSelected_Click( System.Object sender, System.EventArgs e)
		{
			NotifyIcon.Visible  =false;
			Visible  =true;
			WindowState  =FormWindowState.Normal;
        }


		/// <summary>
		/// Swaps the tray icon for the restored window, as the menu's selected-eject item also
		/// does.
		/// </summary>
		private  void NotifyIcon_DoubleClick( System.Object sender, System.EventArgs e)
		{
			NotifyIcon.Visible  =false;
			Visible  =true;
			WindowState  =FormWindowState.Normal;
        }


		private  void ButtonRefresh_Click( System.Object sender, System.EventArgs e)
		{
			RefreshRemovableMediaList();
        }


		/// <summary>
		/// Keeps exactly one of the window and the tray icon visible.
		/// </summary>
		private  void FormMain_Resize( System.Object sender, System.EventArgs e)
		{
			if ( WindowState==FormWindowState.Minimized)
			{
				Visible  =false;
				NotifyIcon.Visible  =true;
			}
			else
			{
				Visible  =true;
				NotifyIcon.Visible  =false;
			}
        }


		private  void ButtonExit_Click( System.Object sender, System.EventArgs e)
		{
			EndFlag = ApplicationTerminate() ;
			Close();
        }


		/// <summary>
		/// Cancelling here and minimizing means the close box sends the app to the tray.
		/// </summary>
		private  void FormMain_FormClosing( System.Object sender, FormClosingEventArgs e)
		{
			if ( !EndFlag && ! (e.CloseReason==CloseReason.WindowsShutDown))
			{
				WindowState  =FormWindowState.Minimized;
				e.Cancel  =true;
			}
        }


		/// <summary>
		/// The exception buffer is loaded before the dialog gets it; ShowDialog blocks until the
		/// dialog closes.
		/// </summary>
		private  unsafe void ButtonSetting_Click( System.Object sender, System.EventArgs e)
		{
			Option frmOption;
			frmOption=new Option();
			frmOption.SetDriveList( DevicePointers, RemovableMediaCount );
			LoadExceptionItem();
			frmOption.LoadExcepItem( ExceptionItem );
			frmOption.ShowDialog();
			frmOption.Dispose();
			LoadExceptionItem();       // 除外アイテムを再読込
        }


		/// <summary>
		/// Same order as ButtonSetting_Click, but the tray icon is hidden while the modal dialog is
		/// open.
		/// </summary>
		private  unsafe void ToolStripMenuItemOption_Click( System.Object sender, System.EventArgs e)
		{
			Option frmOption;
			frmOption=new Option();
			frmOption.SetDriveList( DevicePointers, RemovableMediaCount );
			LoadExceptionItem();
			frmOption.LoadExcepItem( ExceptionItem );
			NotifyIcon.Visible  =false;
			frmOption.ShowDialog();
			frmOption.Dispose();
			LoadExceptionItem();       // 除外アイテムを再読込
			NotifyIcon.Visible  =true;
        }


		private void FormMain_Load( System.Object sender, EventArgs e)
		{
			ApplicationInitial();
        }
	}
}
