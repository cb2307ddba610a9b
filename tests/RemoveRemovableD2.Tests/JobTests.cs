using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using RemoveRemovableD2;
using Xunit;

namespace RemoveRemovableD2.Tests
{
	/// <summary>
	/// The jobs, through the forms as the program joins them, on a drive table for the stand-in
	/// of stubs/kernel32.c. Needs a display (Xvfb).
	/// </summary>
	public class JobTests : IDisposable
	{
		private const String Drives="C fixed SYSTEM\nE removable USB-DATA\nF removable CAMERA\n";
		private readonly String table=Path.GetTempFileName();
		private readonly List<Form> started=new List<Form>();

		public JobTests()
		{
			Environment.SetEnvironmentVariable( "DRIVE_TABLE", table );
			File.Delete( Option.LanguageFile );
			File.Delete( Option.ExcepListFile );
		}

		public void Dispose()
		{
			foreach (Form form in started)
			{
				form.Dispose();
			}
			File.Delete( table );
			File.Delete( Option.LanguageFile );
			File.Delete( Option.ExcepListFile );
		}

		private FormMain Start( String drives)
		{
			FormMain form;
			File.WriteAllText( table, drives );
			form=new FormMain();
			started.Add( form );
			form.Show();
			Settle();
			return  form;
		}

		/// <summary>
		/// Lets the window manager's answers to a window's change come in.
		/// </summary>
		private static void Settle()
		{
			DateTime end=DateTime.Now.AddMilliseconds( 500 );
			while (DateTime.Now<end)
			{
				Application.DoEvents();
				Thread.Sleep( 10 );
			}
		}

		/// <summary>
		/// 選択取り外し: the window comes back from the tray.
		/// </summary>
		private static void ShowWindow( FormMain form)
		{
			Tray( form, "ToolStripMenuItemEjectSelected" ).PerformClick();
			Settle();
		}

		private static T Member<T>( Object owner, String name)
		{
			return  (T)owner.GetType().GetField( name, BindingFlags.Instance | BindingFlags.NonPublic ).GetValue( owner );
		}

		private static String[] Listed( CheckedListBox list)
		{
			return  list.Items.Cast<Object>().Select( item => item.ToString() ).ToArray();
		}

		private static void Check( CheckedListBox list, String text)
		{
			list.SetItemChecked( Listed( list ).ToList().IndexOf( text ), true );
		}

		private static String Status( FormMain form)
		{
			return  Member<ToolStripStatusLabel>( form, "ToolStripStatusLabel" ).Text;
		}

		private static ToolStripItem Tray( FormMain form, String name)
		{
			return  Member<ToolStripItem>( form, name );
		}

		private static void Click( FormMain form, String button)
		{
			Member<Button>( form, button ).PerformClick();
		}

		/// <summary>
		/// Opens the settings dialog with the 設定 button and works it while it is modal.
		/// </summary>
		private static void InSettings( FormMain form, Action<Option> work)
		{
			Exception error;
			System.Windows.Forms.Timer timer;
			error=null;
			timer=new System.Windows.Forms.Timer();
			timer.Interval=50;
			timer.Tick+=delegate
			{
				Option dialog=Application.OpenForms.OfType<Option>().FirstOrDefault();
				if ( dialog==null)
				{
					return;
				}
				timer.Stop();
				try
				{
					work( dialog );
				}
				catch (Exception e)
				{
					error=e;
					dialog.Close();
				}
			};
			timer.Start();
			Click( form, "ButtonSetting" );
			timer.Dispose();
			if ( error!=null)
			{
				throw error;
			}
		}

		[Fact]
		public void StartListsTheRemovableDrivesInTheWindowAndTheTray()
		{
			FormMain form=Start( Drives );
			ToolStripMenuItem eject=Member<ToolStripMenuItem>( form, "ToolStripMenuItemEject" );
			Assert.Equal( new[]{"E: USB-DATA","F: CAMERA"}, Listed( Member<CheckedListBox>( form, "CheckedListBox" )));
			Assert.Equal( new[]{"E: USB-DATA","F: CAMERA"}, eject.DropDownItems.Cast<ToolStripItem>().Select( item => item.Text ));
			Assert.Equal( new[]{"0","1"}, eject.DropDownItems.Cast<ToolStripItem>().Select( item => item.Tag ));
		}

		[Fact]
		public void RefreshFollowsTheDrivesThatLeaveAndCome()
		{
			FormMain form=Start( Drives );
			ShowWindow( form );
			File.WriteAllText( table, "C fixed SYSTEM\nF removable CAMERA\nG removable PHOTO\n" );
			Click( form, "ButtonRefresh" );
			Assert.Equal( new[]{"F: CAMERA","G: PHOTO"}, Listed( Member<CheckedListBox>( form, "CheckedListBox" )));
			Assert.Equal( 2, Member<ToolStripMenuItem>( form, "ToolStripMenuItemEject" ).DropDownItems.Count );
		}

		[Fact]
		public void EjectOneFromTheTraySubmenuAndAgainOnceItIsGone()
		{
			FormMain form=Start( Drives );
			ToolStripItem camera=Member<ToolStripMenuItem>( form, "ToolStripMenuItemEject" ).DropDownItems[1];
			camera.PerformClick();
			Assert.Equal( "C fixed SYSTEM\nE removable USB-DATA\n", File.ReadAllText( table ));
			Assert.Equal( "F: CAMERA を安全に取り外せます。", Status( form ));
			// The tray does not refresh: the drive is still listed, but can no longer be opened.
			camera.PerformClick();
			Assert.Equal( "F: CAMERA を取り外せませんでした。", Status( form ));
		}

		[Fact]
		public void EjectAllFromTheTrayLeavesAnExcludedDriveAlone()
		{
			File.WriteAllText( Option.ExcepListFile, "CAMERA\r\n" );
			FormMain form=Start( Drives );
			Tray( form, "ToolStripMenuItemEjectAll" ).PerformClick();
			Assert.Equal( "C fixed SYSTEM\nF removable CAMERA\n", File.ReadAllText( table ));
			// The excluded drive, the last one, shows nothing.
			Assert.Equal( "E: USB-DATA を安全に取り外せます。", Status( form ));
		}

		[Fact]
		public void EjectTheCheckedDrivesFromTheWindowReportsAnOpenOne()
		{
			FormMain form=Start( Drives + "G removable PHOTO open\n" );
			CheckedListBox list=Member<CheckedListBox>( form, "CheckedListBox" );
			ShowWindow( form );
			Check( list, "F: CAMERA" );
			Check( list, "G: PHOTO" );
			Click( form, "ButtonEject" );
			Assert.Equal( "C fixed SYSTEM\nE removable USB-DATA\nG removable PHOTO open\n", File.ReadAllText( table ));
			Assert.Equal( "G: PHOTO を取り外せませんでした。", Status( form ));
			Assert.Equal( new[]{"E: USB-DATA","G: PHOTO"}, Listed( list ));
		}

		[Fact]
		public void SettingsRegisterAndRemoveSaveOnOkOnlyAndTheNextEjectFollows()
		{
			File.WriteAllText( Option.ExcepListFile, "OLD\n" );
			FormMain form=Start( Drives );
			ShowWindow( form );
			InSettings( form, dialog =>
			{
				Check( Member<CheckedListBox>( dialog, "CheckedListBoxDriveList" ), "CAMERA" );
				Member<Button>( dialog, "ButtonRegist" ).PerformClick();
				Member<Button>( dialog, "ButtonRegist" ).PerformClick();
				Check( Member<CheckedListBox>( dialog, "CheckedListBoxExcep" ), "OLD" );
				Member<Button>( dialog, "ButtonRemove" ).PerformClick();
				Member<Button>( dialog, "ButtonOK" ).PerformClick();
			});
			Assert.Equal( new[]{"CAMERA"}, File.ReadAllLines( Option.ExcepListFile ));
			Assert.Equal( "0", File.ReadAllText( Option.LanguageFile ));
			InSettings( form, dialog =>
			{
				Assert.Equal( new[]{"CAMERA"}, Listed( Member<CheckedListBox>( dialog, "CheckedListBoxExcep" )));
				Check( Member<CheckedListBox>( dialog, "CheckedListBoxDriveList" ), "USB-DATA" );
				Member<Button>( dialog, "ButtonRegist" ).PerformClick();
				Member<ComboBox>( dialog, "ComboBoxLanguage" ).SelectedIndex=1;
				Member<Button>( dialog, "ButtonCancel" ).PerformClick();
			});
			Assert.Equal( new[]{"CAMERA"}, File.ReadAllLines( Option.ExcepListFile ));
			Assert.Equal( "0", File.ReadAllText( Option.LanguageFile ));
			CheckedListBox list=Member<CheckedListBox>( form, "CheckedListBox" );
			Check( list, "E: USB-DATA" );
			Check( list, "F: CAMERA" );
			Click( form, "ButtonEject" );
			Assert.Equal( "C fixed SYSTEM\nF removable CAMERA\n", File.ReadAllText( table ));
		}

		[Fact]
		public void EnglishSavedGivesTheNextStartEnglishCaptionsAndMessages()
		{
			File.WriteAllText( Option.LanguageFile, "1" );
			FormMain form=Start( Drives );
			Assert.Equal( new[]{"Refresh","Eject","Settings","Exit"}, new[]{"ButtonRefresh","ButtonEject","ButtonSetting","ButtonExit"}.Select( name => Member<Button>( form, name ).Text ));
			Assert.Equal( new[]{"Eject","Eject selected","Eject all","Settings","Exit"}, new[]{"ToolStripMenuItemEject","ToolStripMenuItemEjectSelected","ToolStripMenuItemEjectAll","ToolStripMenuItemOption","ToolStripMenuItemExit"}.Select( name => Tray( form, name ).Text ));
			Tray( form, "ToolStripMenuItemEjectAll" ).PerformClick();
			Assert.Equal( "F: CAMERA can now be removed safely.", Status( form ));
			ShowWindow( form );
			InSettings( form, dialog =>
			{
				Assert.Equal( "Options", dialog.Text );
				Assert.Equal( 1, Member<ComboBox>( dialog, "ComboBoxLanguage" ).SelectedIndex );
				dialog.Close();
			});
		}

		[Fact]
		public void ExitFromTheWindowOrTheTrayClosesTheProgram()
		{
			FormMain fromWindow=Start( Drives );
			FormMain fromTray=Start( Drives );
			ShowWindow( fromWindow );
			Click( fromWindow, "ButtonExit" );
			Tray( fromTray, "ToolStripMenuItemExit" ).PerformClick();
			Assert.True( fromWindow.IsDisposed );
			Assert.True( fromTray.IsDisposed );
		}

		[Fact]
		public void TheWindowComesBackFromTheTrayAndClosingSendsItBack()
		{
			FormMain form=Start( Drives );
			NotifyIcon icon=Member<NotifyIcon>( form, "NotifyIcon" );
			Assert.False( form.Visible );
			Assert.True( icon.Visible );
			ShowWindow( form );
			Assert.True( form.Visible );
			Assert.False( icon.Visible );
			Assert.Equal( FormWindowState.Normal, form.WindowState );
			form.Close();
			Settle();
			Assert.False( form.IsDisposed );
			Assert.False( form.Visible );
			Assert.True( icon.Visible );
		}
	}
}
