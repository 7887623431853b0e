// Stand-in for the host application's project kit (TELTATRO.CatapultProjectKit): a project that
// raises CompileStart then CompileComplete when the host compiles it.
using System;
using TELTATRO.CoreKit;

namespace TELTATRO.CatapultProjectKit
{
    public class CatapultProject
    {
        public CatapultProject(IUrl url)
        {
            Url = url;
        }

        public IUrl Url { get; private set; }

        public event EventHandler CompileStart;
        public event EventHandler CompileComplete;

        /// <summary>Host action: compiles the project.</summary>
        public void Compile()
        {
            CompileStart?.Invoke(this, EventArgs.Empty);
            CompileComplete?.Invoke(this, EventArgs.Empty);
        }
    }
}
