using System;
using System.IO;
using CassiniSwitch.Model;
using Xunit;

namespace CassiniSwitch.Tests
{
	/// <summary>
	/// Runs CassiniInstaller on a DevServer tree below a fresh temporary current directory: under
	/// Mono the Common Files folder is "", so the installer's paths fall below it. The tests of
	/// one class never run in parallel, so they do not share the current directory.
	/// </summary>
	public class CassiniInstallerTests : IDisposable
	{
		private readonly string oldDirectory = Environment.CurrentDirectory;
		private readonly string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

		public CassiniInstallerTests()
		{
			Directory.CreateDirectory(root);
			Environment.CurrentDirectory = root;
		}

		public void Dispose()
		{
			Environment.CurrentDirectory = oldDirectory;
			Directory.Delete(root, true);
		}

		private static string Dir(string vsYearPath)
		{
			return Path.Combine("Microsoft Shared", "DevServer", vsYearPath);
		}

		// Any managed assembly whose product name lacks "cassini" stands for the development server.
		private static void PutDevServer(string dir, string name)
		{
			Directory.CreateDirectory(dir);
			File.Copy(typeof(Assert).Assembly.Location, Path.Combine(dir, name));
		}

		// Cassini comes from the program's own resources, as InstallCassini writes it.
		private static void PutCassini(string dir, string bitness)
		{
			Directory.CreateDirectory(dir);
			using (Stream stream = typeof(CassiniInstaller).Assembly.GetManifestResourceStream("CassiniSwitch.appfiles." + bitness + ".WebDev.WebServer20.exe"))
			using (FileStream file = File.Create(Path.Combine(dir, "WebDev.WebServer20.exe")))
			{
				stream.CopyTo(file);
			}
		}

		[Fact]
		public void DetectsTheServerOfEachEdition()
		{
			PutDevServer(Dir("9.0"), "WebDev.WebServer.exe");
			PutCassini(Dir("10.0"), "x64");

			CassiniInstaller installer = new CassiniInstaller();

			Assert.True(installer.IsVS2008Available);
			Assert.True(installer.IsVS2008DevServer);
			Assert.False(installer.IsVS2008Cassini);
			Assert.False(installer.IsVS2008X64);
			Assert.Null(installer.VS2008Version);

			Assert.True(installer.IsVS2010Available);
			Assert.False(installer.IsVS2010DevServer);
			Assert.True(installer.IsVS2010Cassini);
			Assert.True(installer.IsVS2010X64);
			Assert.Equal("4.0.1", installer.VS2010Version);

			Assert.False(installer.IsVS2012Available);
			Assert.False(installer.IsVS2012DevServer);
			Assert.False(installer.IsVS2012Cassini);
			Assert.False(installer.IsVS2012X64);
			Assert.Null(installer.VS2012Version);
		}

		[Fact]
		public void UninstallRestoresTheDevServerBackup()
		{
			PutCassini(Dir("10.0"), "x86");
			PutDevServer(Dir("10.0_orig"), "WebDev.WebServer20.exe");
			CassiniInstaller installer = new CassiniInstaller();

			installer.UninstallCassini(2010);

			Assert.False(Directory.Exists(Dir("10.0_orig")));
			Assert.True(installer.IsVS2010DevServer);
			Assert.False(installer.IsVS2010Cassini);
		}

		[Fact]
		public void UninstallMovesNothingWhenTheDevServerIsInPlace()
		{
			PutDevServer(Dir("10.0"), "WebDev.WebServer20.exe");
			Directory.CreateDirectory(Dir("10.0_orig"));

			new CassiniInstaller().UninstallCassini(2010);

			Assert.True(File.Exists(Path.Combine(Dir("10.0"), "WebDev.WebServer20.exe")));
			Assert.True(Directory.Exists(Dir("10.0_orig")));
		}

		[Fact]
		public void InstallDirectoryIsTheSharedFolderForZeroAndRejectsUnknownYears()
		{
			CassiniInstaller installer = new CassiniInstaller();

			Assert.Equal(Dir(""), installer.GetInstallDirectory(0));
			Assert.Throws<NotSupportedException>(() => installer.GetInstallDirectory(2005));
		}
	}
}
