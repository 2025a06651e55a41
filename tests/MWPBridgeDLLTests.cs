// The handler and the callback handle are static, shared by every wrapper, so these tests
//  stay in one class and never run in parallel.

using System;
using System.Collections.Generic;
using Xunit;

public class MWPBridgeDLLTests
{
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
        Assert.Equal( new string[] { null }, m_messages );
    }

    [Fact]
    public void DisposeFreesTheCallbackHandle()
    {
        MWPBridgeDLL bridge = new MWPBridgeDLL( m_messages.Add );
        bridge.Dispose();
        Assert.Throws< InvalidOperationException >( () => bridge.Dispose() );
    }
}
