/*
 * Declares the handler signature and an empty argument type for table adapter events.
 */
using System;

namespace Nampula.DI
{
    public delegate void TableAdapterEventHandler(object sender, TableAdapterEventArgs e);

    public class TableAdapterEventArgs : EventArgs
    {
    }
}
