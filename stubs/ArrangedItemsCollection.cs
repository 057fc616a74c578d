// Small working replacement for the maker's UI library (outside code): an ordered item list.
using System.Collections.Generic;

namespace Alvovio.UI.Controls
{
    public class ArrangedItemsCollection<T> : List<T>
    {
    }
}
