/*
 * Stores a Unity project asset location as a directory, file name and extension, each marked for
 * Unity serialization. Strings convert implicitly both ways: parsing goes through FromSystemPath,
 * which accepts absolute or project-relative paths, and formatting goes through ToString. The
 * With* and As* methods return modified copies built with the copy constructor, while
 * FromSystemPath and ToParent change the struct in place. An empty name marks a directory path.
 */
using System.IO;
using UnityEngine;

namespace RaltaRix.Editors {
    // Uses '/' as separator, starts with 'Assets/', includes extension (no dot)'.
    [System.Serializable]
    public struct AssetPath {
        [SerializeField]
        private string _dir;
        public string dir {
            get {
                return _dir;
            }
            set {
                // Trims every leading and trailing slash, so "/Assets/Tex/" is stored as
                // "Assets/Tex"; null becomes empty.
                _dir = value == null ? "" : value.TrimStart('/').TrimEnd('/');
            }
        }

        [SerializeField]
        private string _name;
        public string name {
            get {
                return _name;
            }
            set {
                _name = value == null ? "" : value.TrimStart('/').TrimEnd('/');
            }
        }

        [SerializeField]
        private string _ext;
        public string ext {
            get {
                return _ext;
            }
            set {
                // Only leading dots are removed, so ".png" becomes "png" and the Path.GetExtension
                // result in FromSystemPath can be assigned directly.
                _ext = value == null ? "" : value.TrimStart('.');
            }
        }

        public AssetPath(string path) {
            this._dir = "";
            this._name = "";
            this._ext = "";
            this.FromSystemPath(path);
        }

        /// <summary>
        /// Assigns the backing fields directly, so unlike the setters no slashes or dots are
        /// trimmed here.
        /// </summary>
        public AssetPath(string dir, string name, string ext) {
            this._dir = dir == null ? "" : dir;
            this._name = name == null ? "" : name;
            this._ext = ext == null ? "" : ext;
        }

        public AssetPath(AssetPath original) {
            this._dir = "";
            this._name = "";
            this._ext = "";

            this.dir = original.dir;
            this.name = original.name;
            this.ext = original.ext;
        }

        /// <summary>
        /// For dir "Assets/Tex", name "a", ext "png" this gives "Assets/Tex/a.png"; a directory
        /// path with an empty name ends in a slash.
        /// </summary>
        public override string ToString() => dir + "/" + name + (ext == "" ? "" : "." + ext);

        public static implicit operator string(AssetPath path) => path.ToString();
        public static implicit operator AssetPath(string path) => new AssetPath(path);

        public AssetPath WithDir(string dir) => new AssetPath(this) { dir = dir };
        public AssetPath WithName(string name) => new AssetPath(this) { name = name };
        public AssetPath WithExt(string ext) => new AssetPath(this) { ext = ext };

        /// <summary>
        /// The project root is taken as dataPath with its closing "Assets" removed.
        /// </summary>
        public bool Exists() => System.IO.File.Exists(Application.dataPath.Remove(Application.dataPath.Length - "Assets".Length) + ToString());

        public AssetPath WithoutExt() => new AssetPath(this).WithExt("");

        public string ToSystemPath() {
            return Application.dataPath.Remove(Application.dataPath.Length - "Assets".Length) + (string) this;
        }
        public void FromSystemPath(string path) {
            if(string.IsNullOrEmpty(path)) {
                path = "Assets/";
            }

            path = path.Replace("\\", "/");
            // Removes the project root (dataPath minus "Assets", without its trailing slash): with
            // dataPath "/proj/Assets", "/proj/Assets/a.png" becomes "/Assets/a.png";
            // project-relative input passes unchanged.
            path = path.Replace(Application.dataPath.Remove(Application.dataPath.Length - "Assets".Length).TrimEnd('/'), "");
            // Strips the slash left by the root removal; a one-character path is left as it is.
            if(path.Length > 1) path = path.TrimStart('/');

            // For "Assets/Tex/a.png" this yields dir "Assets/Tex", name "a", ext "png"; for
            // "Assets/Tex/" the name is empty, making it a directory path.
            this.dir = Path.GetDirectoryName(path).Replace("\\", "/");
            this.dir = this.dir.Replace("\\", "/");
            this.name = Path.GetFileNameWithoutExtension(path);
            this.ext = Path.GetExtension(path);
        }

        public bool isFile => name != "";
        public bool isDir => name == "";

        /// <summary>
        /// Only valid on a directory path; "Assets/Tex/" with ("a", "png") gives
        /// "Assets/Tex/a.png".
        /// </summary>
        public AssetPath AsFile(string name, string ext) {
            if (!this.isDir)
                throw new System.InvalidOperationException($"Asset path {((string) this)} is a file path, dir path required for asFile () operation");
            var tmp = new AssetPath(this);
            tmp = tmp.WithName(name);
            return tmp.WithExt(ext);
        }

        public AssetPath AsDir() {
            if (!this.isFile)
                throw new System.InvalidOperationException($"Asset path {((string) this)} is a dir path, file path required for asDir () operation");
            var tmp = new AssetPath(this);
            tmp = tmp.WithName("");
            return tmp.WithExt("");
        }
        
        public void ToParent() {
            // Goes through the absolute system path and converts back, which is why FromSystemPath
            // strips the root again. The trailing slash keeps the parent a directory.
            FromSystemPath(Directory.GetParent(ToSystemPath().TrimEnd('/')).FullName + "/");
        }
    }
}
