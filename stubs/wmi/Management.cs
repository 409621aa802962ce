// Stand-in for WMI (System.Management), which Mono does not implement: loaded instead of Mono's assembly through
// MONO_PATH. It declares the types the program uses (ManagementClass("Win32_Processor").GetInstances(), the
// properties of each instance) and answers Win32_Processor from this machine: /proc/cpuinfo and /sys/devices/system/cpu.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Management
{
	public class PropertyData
	{
		string name;
		object value;

		internal PropertyData(string name, object value)
		{
			this.name = name;
			this.value = value;
		}

		public string Name { get { return name; } }
		public object Value { get { return value; } }
	}

	public class PropertyDataCollection : ICollection, IEnumerable
	{
		List<PropertyData> list = new List<PropertyData>();

		internal void Add(string name, object value) { list.Add(new PropertyData(name, value)); }

		public PropertyData this[string propertyName]
		{
			get
			{
				foreach (PropertyData p in list)
					if (string.Compare(p.Name, propertyName, true) == 0)
						return p;
				// Real WMI reports an unknown property name with a ManagementException; this stub
				// throws ArgumentException instead.
				throw new ArgumentException("Not found: " + propertyName);
			}
		}

		public int Count { get { return list.Count; } }
		public bool IsSynchronized { get { return false; } }
		public object SyncRoot { get { return this; } }
		public void CopyTo(Array array, int index) { ((ICollection)list).CopyTo(array, index); }

		public PropertyDataEnumerator GetEnumerator() { return new PropertyDataEnumerator(list); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

		public class PropertyDataEnumerator : IEnumerator
		{
			List<PropertyData> list;
			int i = -1;

			internal PropertyDataEnumerator(List<PropertyData> list) { this.list = list; }

			public PropertyData Current { get { return list[i]; } }
			object IEnumerator.Current { get { return Current; } }
			public bool MoveNext() { return ++i < list.Count; }
			public void Reset() { i = -1; }
		}
	}

	public class ManagementBaseObject
	{
		PropertyDataCollection properties = new PropertyDataCollection();

		public PropertyDataCollection Properties { get { return properties; } }

		public object this[string propertyName] { get { return properties[propertyName].Value; } }
	}

	public class ManagementObject : ManagementBaseObject
	{
	}

	public class ManagementObjectCollection : ICollection, IEnumerable, IDisposable
	{
		List<ManagementBaseObject> list;

		internal ManagementObjectCollection(List<ManagementBaseObject> list) { this.list = list; }

		public int Count { get { return list.Count; } }
		public bool IsSynchronized { get { return false; } }
		public object SyncRoot { get { return this; } }
		public void CopyTo(Array array, int index) { ((ICollection)list).CopyTo(array, index); }
		public void Dispose() { }

		public ManagementObjectEnumerator GetEnumerator() { return new ManagementObjectEnumerator(list); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

		public class ManagementObjectEnumerator : IEnumerator, IDisposable
		{
			List<ManagementBaseObject> list;
			int i = -1;

			internal ManagementObjectEnumerator(List<ManagementBaseObject> list) { this.list = list; }

			public ManagementBaseObject Current { get { return list[i]; } }
			object IEnumerator.Current { get { return Current; } }
			public bool MoveNext() { return ++i < list.Count; }
			public void Reset() { i = -1; }
			public void Dispose() { }
		}
	}

	public class ManagementClass : ManagementObject
	{
		string path;

		public ManagementClass(string path) { this.path = path; }

		public ManagementObjectCollection GetInstances()
		{
			// Real WMI answers any class it knows; this stub answers only Win32_Processor, matched
			// in any letter case, and throws NotSupportedException for every other class. The
			// instances are built again from /proc/cpuinfo and /sys on each call.
			if (string.Compare(path, "Win32_Processor", true) == 0)
				return new ManagementObjectCollection(Processors());
			throw new NotSupportedException("WMI stand-in: class not provided: " + path);
		}

		// one Win32_Processor per physical package, properties in WMI's (alphabetical) order
		static List<ManagementBaseObject> Processors()
		{
			var cpus = new List<Dictionary<string, string>>();
			Dictionary<string, string> cur = null;
			foreach (string line in File.ReadAllLines("/proc/cpuinfo"))
			{
				int c = line.IndexOf(':');
				if (c < 0) { cur = null; continue; }
				if (cur == null) { cur = new Dictionary<string, string>(); cpus.Add(cur); }
				cur[line.Substring(0, c).Trim()] = line.Substring(c + 1).Trim();
			}
			cpus.RemoveAll(d => !d.ContainsKey("processor"));

			var packages = new SortedDictionary<int, List<Dictionary<string, string>>>();
			foreach (var d in cpus)
			{
				string topo = "/sys/devices/system/cpu/cpu" + d["processor"] + "/topology/";
				int pkg = Int(Sys(topo + "physical_package_id") ?? Get(d, "physical id")) ?? 0;
				d["core id"] = Sys(topo + "core_id") ?? Get(d, "core id") ?? d["processor"];
				if (!packages.ContainsKey(pkg)) packages[pkg] = new List<Dictionary<string, string>>();
				packages[pkg].Add(d);
			}

			var result = new List<ManagementBaseObject>();
			foreach (var kv in packages)
			{
				var first = kv.Value[0];
				string cpufreq = "/sys/devices/system/cpu/cpu" + first["processor"] + "/cpufreq/";
				var cores = new HashSet<string>();
				foreach (var d in kv.Value) cores.Add(d["core id"]);
				int? mhz = Int(Get(first, "cpu MHz"));
				int? khz = Int(Sys(cpufreq + "scaling_cur_freq"));
				if (khz != null) mhz = khz / 1000;
				khz = Int(Sys(cpufreq + "cpuinfo_max_freq"));
				int? maxMhz = khz != null ? khz / 1000 : mhz;
				string vendor = Get(first, "vendor_id") ?? Get(first, "CPU implementer");
				string name = Get(first, "model name") ?? Get(first, "Processor") ?? Get(first, "Hardware")
					?? "CPU implementer " + vendor + " part " + Get(first, "CPU part");

				var o = new ManagementObject();
				// Real Win32_Processor instances have many more properties; only these eight exist
				// here, so reading any other name throws.
				o.Properties.Add("CurrentClockSpeed", mhz == null ? null : (object)(uint)mhz);
				o.Properties.Add("DeviceID", "CPU" + kv.Key);
				o.Properties.Add("Manufacturer", vendor);
				o.Properties.Add("MaxClockSpeed", maxMhz == null ? null : (object)(uint)maxMhz);
				o.Properties.Add("Name", name);
				o.Properties.Add("NumberOfCores", (uint)cores.Count);
				o.Properties.Add("NumberOfLogicalProcessors", (uint)kv.Value.Count);
				o.Properties.Add("SocketDesignation", "CPU" + kv.Key);
				result.Add(o);
			}
			return result;
		}

		static string Get(Dictionary<string, string> d, string key)
		{
			string v;
			return d.TryGetValue(key, out v) ? v : null;
		}

		static string Sys(string file)
		{
			return File.Exists(file) ? File.ReadAllText(file).Trim() : null;
		}

		static int? Int(string s)
		{
			double v;
			if (s != null && double.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v))
				return (int)Math.Round(v);
			return null;
		}
	}
}
