/*
 * A ScriptableObject asset that holds a commit hash, a commit time string and a commit count.
 * SetInfo overwrites all three values together. Load finds the asset by RESOURCES_FILE_PATH in a
 * Resources folder, and ASSET_PATH places that asset directly under Assets/Resources with the same
 * name, so Load can reach it.
 */
using UnityEngine;


namespace QUALEREX.Usefully
{
    /// <summary>
    /// Gitの最終更新日情報を取得するスクリーンプロット
    /// </summary>
    [System.Serializable]
    public class GitVersionInfo : ScriptableObject
    {
        [SerializeField]
        private string hash = "";
        [SerializeField]
        private string commitTime = "";
        [SerializeField]
        private int commitCount = 0;
        public string Hash => hash;
        public string CommitTime => commitTime;

        public int CommitCount => commitCount;

        const string RESOURCES_FILE_PATH = "GitVersionInfo";
        public const string ASSET_PATH = "Assets/Resources/GitVersionInfo.asset";


        /// <summary>
        /// 属性値を設定
        /// </summary>
        /// <param name="hash"></param>
        /// <param name="commitTime"></param>
        /// <param name="commitCount"></param>
        public void SetInfo(string hash, string commitTime, int commitCount)
        {
            this.hash = hash;
            this.commitTime = commitTime;
            this.commitCount = commitCount;
        }

        /// <summary>
        /// ResourcesフォルダからGitVersionInfoをロードして返す
        /// </summary>
        public static GitVersionInfo Load()
        {
            // Resources.Load returns null when no GitVersionInfo asset of this name is found, so
            // callers get null rather than an empty instance.
            return Resources.Load<GitVersionInfo>(RESOURCES_FILE_PATH);
        }
    }
}
