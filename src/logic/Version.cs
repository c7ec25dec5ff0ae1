/*
 * Parses dotted version strings into four integers and compares another version string with this
 * one to choose how strongly to prompt an update.
 */
using System;
using UnityEngine;

namespace logic {
	public class Version {
		public int major;
		public int minor;
		public int build;
		public int revision;

		public enum CheckResult {
			LATEST = 0,
			JUST_NOTIFY = 1,
			NEED_UPDATE = 2,
			FORCE_UPDATE = 3
		};

		public Version() {
		}

		public void resetFromSystem() {
			setFrom(Application.version);
		}

		public void setFrom(string version) {
			string[] versions = version.Split(new char[] {'.'});
			major = minor = build = revision = 0;
			if(versions.Length > 0) {
				int.TryParse(versions[0], out major);
			}
			if(versions.Length > 1) {
				int.TryParse(versions[1], out minor);
			}
			if(versions.Length > 2) {
				int.TryParse(versions[2], out build);
			}
			if(versions.Length > 3) {
				int.TryParse(versions[3], out revision);
			}
		}

		public CheckResult check(string newVersionText) {
			Version newVersion = new Version();
			newVersion.setFrom(newVersionText);
			if(newVersion.major > major) {
				return CheckResult.FORCE_UPDATE;
			} else if(newVersion.major < major) {
				return CheckResult.LATEST;
			}

			if(newVersion.minor > minor) {
				return CheckResult.FORCE_UPDATE;
			} else if(newVersion.minor < minor) {
				return CheckResult.LATEST;
			}

			if(newVersion.build > build) {
				return CheckResult.NEED_UPDATE;
			} else if(newVersion.build < build) {
				return CheckResult.LATEST;
			}

			if(newVersion.revision > revision) {
				return CheckResult.JUST_NOTIFY;
			}

			return CheckResult.LATEST;
		}
	}
}
