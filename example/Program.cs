// Example - create the bridge with a handler that prints each message, Initialise it with
//  the app and data paths given as arguments, then Destroy and Dispose it.

using System;

using ( MWPBridgeDLL bridge = new MWPBridgeDLL( strString => Console.WriteLine( "Handler: " + strString ) ) )
{
    bridge.Initialise( args[ 0 ], args[ 1 ] );
    bridge.Destroy();
}
