using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using System.Windows;
using System.Threading;
using System.Xml.Serialization;
using System.Xml;
using System.IO;
using System.Reflection;

namespace ConsoleInterface
{
	public partial class DLLInterface
	{
		/// <summary>
		/// Body of the thread that shows the waiting dialog. State must be the ManualResetEvent
		/// that signals when enumeration is done. Any other object fails the cast, and a null state
		/// shows no dialog.
		/// </summary>
		private static void EnumeratingPlatformsUIThread(object State)
		{
			ManualResetEvent Alive = (ManualResetEvent)State;
			if (Alive != null)
			{
				// Runs a message loop on this thread until the form closes itself, after its timer
				// sees the event set.
				System.Windows.Forms.Application.Run(new EnumeratingPlatformsForm(Alive));
			}
		}

		/// <summary>
		/// The actual platform map object
		/// </summary>
		private static Dictionary< PlatformType, Platform > mPlatforms = new Dictionary< PlatformType,Platform >();

		/// <summary>
		/// Returns all the currently known platforms.
		/// </summary>
		public static ICollection< Platform > Platforms
		{
			// Returns the dictionary's live value collection, so it changes as LoadPlatform adds
			// entries.
			get
			{
				return mPlatforms.Values;
			}
		}

		/// <summary>
		/// Counts only the platforms whose support library loaded.
		/// </summary>
		public static int NumberOfPlatforms
		{
			get
			{
				return mPlatforms.Count;
			}
		}

		private static SharedSettings mSharedSettings;
		/// <summary>
		/// Stays null until LoadCookerSyncManifest runs. After that call it is never null, because
		/// a failed load stores an empty SharedSettings.
		/// </summary>
		public static SharedSettings Settings
		{
			get
			{
				return mSharedSettings;
			}
		}

		/// <summary>
		/// Whether we have a specific platform
		/// </summary>
		/// <param name="PlatformToCheck">
		/// Platform to check
		/// </param>
		/// <returns>
		/// True if we have it, false if we don't
		/// </returns>
		public static bool HasPlatform(PlatformType PlatformToCheck)
		{
			return mPlatforms.ContainsKey(PlatformToCheck);
		}

		/// <summary>
		/// Loads the persistent settings object
		/// </summary>
		/// <returns>
		/// True if this function returns data loaded from the Cooker sync xml file
		/// False if this function returns dummy data due to a loading failure
		/// </returns>
		public static bool LoadCookerSyncManifest()
		{
			XmlReader Reader = null;
			// The manifest is read only once. Later calls return true without rereading the file,
			// even when the first attempt failed.
			if (mSharedSettings == null)
			{
				try
				{
					// Relative path, so the file is looked up in the process's current working
					// directory.
					Reader = XmlReader.Create("CookerSync.xml");
					XmlSerializer Serializer = new XmlSerializer(typeof(SharedSettings));
					mSharedSettings = (SharedSettings)Serializer.Deserialize(Reader);
					// Runs only after a successful deserialize. If Deserialize throws, the catch
					// disposes the reader.
					if (Reader != null)
					{
						Reader.Dispose();
					}
				}
				catch (Exception CaughtEx)
				{
					string ErrorObj = CaughtEx.ToString();
					if (Reader != null)
					{
						Reader.Dispose();
					}
					Console.WriteLine(ErrorObj);
					System.Diagnostics.Debug.WriteLine(ErrorObj);
					// Substitutes empty settings so callers and Platform instances never get a
					// null settings object.
					mSharedSettings = new SharedSettings();
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Loads the platform whenever possible,
		/// </summary>
		/// <param name="PlatformsToLoad">
		/// Platforms to load
		/// </param>
		/// <param name="CurrentType">
		/// Current platform type that we're loading
		/// </param>
		/// <param name="ToolPrefix">
		/// Prefix of our platform tool, FooTools.dll = Foo
		/// </param>
		/// <returns>
		/// Returns the new expected value of PlatformsToLoad,
		/// if the platform could not load, PlatformsToLoad will not contain this bit flag
		/// </returns>
		public unsafe static ConsoleInterface.PlatformType LoadPlatform(PlatformType PlatformsToLoad, PlatformType CurrentType, string ToolFolder, string ToolPrefix)
		{
			FConsoleSupport* NativePlatform;
			// Loads only when the bit is requested and the platform is not already loaded, so
			// repeated calls are harmless and never add a duplicate key.
			if (((PlatformsToLoad & CurrentType) == CurrentType) && (mPlatforms.ContainsKey(CurrentType) == false))
			{
				// Example: ToolFolder "Xenon" and ToolPrefix "Xe" give "Xenon\XeTools.dll",
				// relative to the working directory.
				NativePlatform = LoadPlatformDLL(ToolFolder + "\\" + ToolPrefix + "Tools.dll");
				if (NativePlatform != null)
				{
					// Platforms get the current mSharedSettings. Call LoadCookerSyncManifest
					// first, or they receive null.
					mPlatforms.Add(CurrentType, new Platform(CurrentType, NativePlatform, mSharedSettings));
				}
				else
				{
					// Clears the failed bit so the caller's mask shows only the platforms that
					// actually loaded.
					PlatformsToLoad &= (~CurrentType);
				}
			}
			return PlatformsToLoad;
		}

		/// <summary>
		/// Loads the platforms indicated by the input type
		/// </summary>
		/// <param name="PlatformsToLoad">
		/// Bits set determine the platform classes that get loaded
		/// </param>
		/// <returns>
		/// Returns the new platforms value that should have been returned, 
		/// it will not contain platform bits that could not load
		/// </returns>
		public static ConsoleInterface.PlatformType LoadPlatforms(PlatformType PlatformsToLoad)
		{
			// The waiting dialog runs on its own thread until the platforms and their targets are in.
			ManualResetEvent Alive = new ManualResetEvent(false);
			Thread UIThread = new Thread(EnumeratingPlatformsUIThread);
			UIThread.SetApartmentState(ApartmentState.STA);
			UIThread.Start(Alive);
			try
			{
				// Order matters only for dialog and log order. PC and PCServer load the same library
				// but are stored as separate entries.
				PlatformsToLoad = LoadPlatform(PlatformsToLoad, PlatformType.PC, "Windows", "Windows");
				PlatformsToLoad = LoadPlatform(PlatformsToLoad, PlatformType.Xbox360, "Xenon", "Xe");
				PlatformsToLoad = LoadPlatform(PlatformsToLoad, PlatformType.PS3, "PS3", "PS3");
				PlatformsToLoad = LoadPlatform(PlatformsToLoad, PlatformType.PCServer, "Windows", "Windows");
				foreach (Platform LoadedPlatform in mPlatforms.Values)
				{
					LoadedPlatform.EnumerateAvailableTargets();
				}
			}
			finally
			{
				Alive.Set();
				UIThread.Join();
			}
			return PlatformsToLoad;
		}

		/// <summary>
		/// OutPlatform is set to null when the platform is not loaded.
		/// </summary>
		public static bool TryGetPlatform(PlatformType PlatformToGet, ref Platform OutPlatform)
		{
			return mPlatforms.TryGetValue(PlatformToGet, out OutPlatform);
		}
	}

	/// <summary>
	/// Modal-looking wait dialog with no control box. It closes only when the lifetime event is
	/// set.
	/// </summary>
	public class EnumeratingPlatformsForm : Form
	{
		private ManualResetEvent mAliveEvent;
		private Label label1;
		private ProgressBar progressBar1;
		private System.Windows.Forms.Timer mAliveTimer;
		private System.ComponentModel.IContainer components;

		public EnumeratingPlatformsForm(ManualResetEvent LifetimeEvent)
		{
			// This flag is set to true after successful setup, so the finally block calls Dispose
			// whenever it is false.
			bool Constructed = false;
			try
			{
				InitializeComponent();
				// Prefixes the title with the entry executable's name, for example "CookerSync:
				// Please be patient".
				Text = string.Format("{0}: {1}", Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location), Text);
				mAliveEvent = LifetimeEvent;
				Constructed = true;
			}
			finally
			{
				if (!Constructed)
				{
					Dispose(true);
				}
			}
		}

		#region Disposal
		/// <summary>
		/// Disposes the designer container, which owns the timer, before the base form.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					if (components != null)
					{
						components.Dispose();
					}
				}
				finally
				{
					// Placed in finally so the base form is disposed even if disposing the
					// components throws.
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
		#endregion

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.label1 = new System.Windows.Forms.Label();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.mAliveTimer = new System.Windows.Forms.Timer(this.components);


			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 9);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(270, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Enumerating all licensed platforms and available targets.";
			// 
			// progressBar1
			// 
			this.progressBar1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.progressBar1.Location = new System.Drawing.Point(15, 25);
			this.progressBar1.MarqueeAnimationSpeed = 50;
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(426, 23);
			this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
			this.progressBar1.TabIndex = 1;

			// 
			// mAliveTimer
			// 
			this.mAliveTimer.Enabled = true;
			this.mAliveTimer.Interval = 500;
			this.mAliveTimer.Tick += new System.EventHandler(this.mAliveTimer_Tick);
			// 
			// EnumeratingPlatformsForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.ClientSize = new System.Drawing.Size(453, 59);
			this.ControlBox = false;
			this.Controls.Add(this.progressBar1);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EnumeratingPlatformsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Please be patient";
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		/// <summary>
		/// Polls every 500 ms with a 1 ms wait, so the UI thread never blocks on the event for
		/// long.
		/// </summary>
		private void mAliveTimer_Tick(object sender, EventArgs e)
		{
			if (mAliveEvent.WaitOne(1, false))
			{
				Close();
			}
		}
	}
}
