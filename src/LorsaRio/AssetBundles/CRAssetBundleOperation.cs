/*
 * Base for the manager's coroutine jobs: a subclass writes Operation, and callers poll Progress
 * until IsDone or IsError, where any non-empty Error counts as failure.
 */
using UnityEngine;
using System.Collections;

namespace LorsaRio.AssetBundles
{
    public abstract class CRAssetBundleOperation
    {
        public float Progress { get; protected set; }
        public bool IsDone { get; protected set; }
        public string Error { get; protected set; }
        public bool IsError { get { return !string.IsNullOrEmpty(Error); } }
        protected abstract IEnumerator Operation();
        public IEnumerator Coroutine { get { return Operation(); } }
    }
}
