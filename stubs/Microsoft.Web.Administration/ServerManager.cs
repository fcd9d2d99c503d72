// Stand-in for IIS's Microsoft.Web.Administration: only what the setup wizard calls. Application
// pools and sites live in an XML file whose path is the IIS_APPHOST environment variable
// (default /tmp/stubs/applicationHost.xml); CommitChanges writes it, pools start and stop at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
	public enum ObjectState { Starting = 0, Started = 1, Stopping = 2, Stopped = 3, Unknown = 4 }

	public enum ManagedPipelineMode { Integrated = 0, Classic = 1 }

	public class ServerManager : IDisposable
	{
		public static string ConfigPath
		{
			get { return Environment.GetEnvironmentVariable( "IIS_APPHOST" ) ?? "/tmp/stubs/applicationHost.xml"; }
		}

		public ApplicationPoolCollection ApplicationPools { get; private set; }
		public SiteCollection Sites { get; private set; }

		public ServerManager()
		{
			ApplicationPools = new ApplicationPoolCollection( this );
			Sites = new SiteCollection();
			XElement xRoot = File.Exists( ConfigPath ) ? XElement.Load( ConfigPath ) : null;

			if ( xRoot == null )
			{
				Site site = new Site { Name = "Default Web Site" };
				site.Applications.Add( "/", Environment.GetEnvironmentVariable( "IIS_WWWROOT" ) ?? "/tmp/stubs/wwwroot" );
				Sites.Add( site );
				return;
			}

			foreach ( XElement x in xRoot.Elements( "pool" ) )
			{
				ApplicationPool pool = ApplicationPools.Add( (string) x.Attribute( "name" ) );
				pool.State = (ObjectState) Enum.Parse( typeof(ObjectState), (string) x.Attribute( "state" ) );
				pool.AutoStart = (bool) x.Attribute( "autoStart" );
				pool.Enable32BitAppOnWin64 = (bool) x.Attribute( "enable32Bit" );
				pool.ManagedPipelineMode = (ManagedPipelineMode) Enum.Parse( typeof(ManagedPipelineMode), (string) x.Attribute( "pipeline" ) );
				pool.ManagedRuntimeVersion = (string) x.Attribute( "runtime" );
				pool.Recycling.PeriodicRestart.Time = (TimeSpan) x.Attribute( "restart" );
			}

			foreach ( XElement x in xRoot.Elements( "site" ) )
			{
				Site site = new Site { Name = (string) x.Attribute( "name" ) };
				foreach ( XElement a in x.Elements( "application" ) )
				{
					Application app = site.Applications.Add( (string) a.Attribute( "path" ), (string) a.Attribute( "physicalPath" ) );
					app.ApplicationPoolName = (string) a.Attribute( "pool" );
				}
				Sites.Add( site );
			}
		}

		public void CommitChanges()
		{
			XElement xRoot = new XElement( "applicationHost",
				ApplicationPools.Select( p => new XElement( "pool",
					new XAttribute( "name", p.Name ), new XAttribute( "state", p.State ),
					new XAttribute( "autoStart", p.AutoStart ), new XAttribute( "enable32Bit", p.Enable32BitAppOnWin64 ),
					new XAttribute( "pipeline", p.ManagedPipelineMode ), new XAttribute( "runtime", p.ManagedRuntimeVersion ?? "" ),
					new XAttribute( "restart", p.Recycling.PeriodicRestart.Time ) ) ),
				Sites.Select( s => new XElement( "site", new XAttribute( "name", s.Name ),
					s.Applications.Select( a => new XElement( "application",
						new XAttribute( "path", a.Path ), new XAttribute( "pool", a.ApplicationPoolName ?? "" ),
						new XAttribute( "physicalPath", a.VirtualDirectories[0].PhysicalPath ) ) ) ) ) );

			Directory.CreateDirectory( Path.GetDirectoryName( ConfigPath ) );
			xRoot.Save( ConfigPath );
		}

		public void Dispose() { }
	}

	public class ApplicationPoolCollection : List<ApplicationPool>
	{
		readonly ServerManager oOwner;

		internal ApplicationPoolCollection( ServerManager sm ) { oOwner = sm; }

		public ApplicationPool Add( string name )
		{
			ApplicationPool pool = new ApplicationPool( oOwner ) { Name = name };
			Add( pool );
			return pool;
		}
	}

	public class ApplicationPool
	{
		readonly ServerManager oOwner;

		internal ApplicationPool( ServerManager sm )
		{
			oOwner = sm;
			State = ObjectState.Stopped;
			Recycling = new ApplicationPoolRecycling();
		}

		public string Name { get; set; }
		public ObjectState State { get; internal set; }
		public bool AutoStart { get; set; }
		public bool Enable32BitAppOnWin64 { get; set; }
		public ManagedPipelineMode ManagedPipelineMode { get; set; }
		public string ManagedRuntimeVersion { get; set; }
		public ApplicationPoolRecycling Recycling { get; private set; }

		// Like IIS, a pool's run state changes at once, not at CommitChanges.
		public ObjectState Start() { State = ObjectState.Started; oOwner.CommitChanges(); return State; }
		/// <summary>
		/// Stop and Start call CommitChanges, so they also save every other pending change to the
		/// XML file. In IIS they change only the pool's run state and leave configuration changes
		/// uncommitted.
		/// </summary>
		public ObjectState Stop() { State = ObjectState.Stopped; oOwner.CommitChanges(); return State; }
	}

	public class ApplicationPoolRecycling
	{
		public ApplicationPoolRecycling() { PeriodicRestart = new ApplicationPoolPeriodicRestart(); }
		public ApplicationPoolPeriodicRestart PeriodicRestart { get; private set; }
	}

	public class ApplicationPoolPeriodicRestart
	{
		public TimeSpan Time { get; set; }
	}

	public class SiteCollection : List<Site> { }

	public class Site
	{
		public Site() { Applications = new ApplicationCollection(); }
		public string Name { get; set; }
		public ApplicationCollection Applications { get; private set; }
	}

	public class ApplicationCollection : List<Application>
	{
		public Application Add( string path, string physicalPath )
		{
			Application app = new Application { Path = path };
			app.VirtualDirectories.Add( new VirtualDirectory { Path = "/", PhysicalPath = physicalPath } );
			Add( app );
			return app;
		}
	}

	public class Application
	{
		public Application() { VirtualDirectories = new List<VirtualDirectory>(); }
		public string Path { get; set; }
		public string ApplicationPoolName { get; set; }
		public List<VirtualDirectory> VirtualDirectories { get; private set; }
	}

	public class VirtualDirectory
	{
		public string Path { get; set; }
		public string PhysicalPath { get; set; }
	}
}
