// Data binding kit: base of the UI binders; a dirty binder rebuilds itself at the end of the frame.
using System.Threading.Tasks;
using UnityEngine;

namespace Core.Binding
{
    public abstract class DataBinder : MonoBehaviour
    {
        /// <summary>Starts true, so a new binder shows its first value; not serialized, so copies start dirty too.</summary>
        public bool Dirty { get; set; } = true;

        public void SetDirty(bool dirty)
        {
            Dirty = dirty;
        }

        /// <summary>Reads the bound values into the component; overrides clear Dirty themselves.</summary>
        public abstract Task RebuildAsync();

        /// <summary>
        /// Nothing else calls RebuildAsync, so an active binder runs it here when dirty. While its synchronous
        /// part runs, this binder is the context of DataBinding.GetValue(name), so "@" paths resolve.
        /// </summary>
        private async void LateUpdate()
        {
            if (!Dirty)
                return;
            Task rebuild;
            DataBinding.Rebuilding = gameObject;
            try
            {
                rebuild = RebuildAsync();
            }
            finally
            {
                DataBinding.Rebuilding = null;
            }
            await rebuild;
        }
    }
}
