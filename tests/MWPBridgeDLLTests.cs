// The handler is static, shared by every wrapper, so these tests stay in one class and
//  never run in parallel.

using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using Xunit;

public class MWPBridgeDLLTests
{
    /// <summary>
    /// xUnit makes a new class instance for each test, so this list starts empty every time.
    /// </summary>
    private readonly List< string > m_messages = new List< string >();

    [Fact]
    public void InitialiseHandsBothPathsToTheHandler()
    {
        using ( MWPBridgeDLL bridge = new MWPBridgeDLL( m_messages.Add ) )
        {
            bridge.Initialise( "/app", "/data" );
        }
        Assert.Single( m_messages );
        Assert.Contains( "/app", m_messages[ 0 ] );
        Assert.Contains( "/data", m_messages[ 0 ] );
    }

    [Fact]
    public void DestroyIsReportedToTheHandler()
    {
        using ( MWPBridgeDLL bridge = new MWPBridgeDLL( m_messages.Add ) )
        {
            bridge.Destroy();
        }
        Assert.Equal( new[] { "Destroyed" }, m_messages );
    }

    [Fact]
    public unsafe void CallbackWithNullPointerHandsNullToTheHandler()
    {
        using ( MWPBridgeDLL bridge = new MWPBridgeDLL( m_messages.Add ) )
        {
            MWPBridgeDLL.DoCallback( null );
        }
        // A null pointer reaches the handler as a null string, not an empty one.
        Assert.Equal( new string[] { null }, m_messages );
    }

    [Fact]
    public void DisposeFreesTheCallbackHandleOnce()
    {
        MWPBridgeDLL bridge = new MWPBridgeDLL( m_messages.Add );
        bridge.Dispose();
        // The repeated Dispose must not throw, and the handle stays released afterwards.
        bridge.Dispose();
        Assert.False( HandleOf( bridge ).IsAllocated );
    }

    [Fact]
    public void DisposingOneBridgeKeepsTheOthersCallback()
    {
        MWPBridgeDLL first = new MWPBridgeDLL( m_messages.Add );
        using ( MWPBridgeDLL second = new MWPBridgeDLL( m_messages.Add ) )
        {
            first.Dispose();
            Assert.True( HandleOf( second ).IsAllocated );
            second.Destroy();
        }
        // Only the second bridge's message appears, since the first reported nothing before it was
        // disposed.
        Assert.Equal( new[] { "Destroyed" }, m_messages );
    }

    // Method - Read the bridge's private callback handle
    private static GCHandle HandleOf( MWPBridgeDLL bridge )
    {
        return (GCHandle) typeof( MWPBridgeDLL ).GetField( "gch", BindingFlags.NonPublic | BindingFlags.Instance ).GetValue( bridge );
    }
}
