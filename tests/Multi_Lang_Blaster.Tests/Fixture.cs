using System;
using Xunit;

// The tests share the main window (Win.wn), its folders and the stand-in, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Multi_Lang_Blaster.Tests
{
    /// <summary>
    /// The main window the program's code logs to.
    /// </summary>
    static class Fixture
    {
        public static Win Window
        {
            get
            {
                if (Win.wn == null)
                    new Win();
                return Win.wn;
            }
        }
    }
}
