/*
 * An empty class with only a parameterless, empty constructor.
 */
using System.Windows.Controls;

using log4net;

namespace GazeSpeaker
{
    class CellControlNotes
    {
        public CellControlNotes()
        {

        }
    }
}
