// This class implements the managed-mode interop interface to bridge between C# and MWP appDLL,
//  allowing us to implement managed CLR Open C# wrapper that provides access to 
//  as CMWPappDLL native-mode object functionality in the Visual C# project.

using System;
using System.Runtime.InteropServices;

//=====================================================================
//==== External callback mechanism deceleration ==================
//=====================================================================
public delegate void CallbackDelegateExternal( String strString );

//=====================================================================
//==== Internal callback mechanism deceleration ==================
//=====================================================================
unsafe public delegate void CallbackDelegateInternal( sbyte * pchString );

//=====================================================================
// MWPBridgeDLL CLR Definition
//=====================================================================
public class MWPBridgeDLL : IDisposable
{
    private unsafe CMWPappDLL * m_pMWPappDll;

    // Constructor - Join the callback mechanisms and create the MWP appDLL
    public unsafe MWPBridgeDLL( CallbackDelegateExternal fpExternal )
    {
        // Set up callback
        m_fpExternal = fpExternal;
        CallbackDelegateInternal fpInternal = new CallbackDelegateInternal( MWPBridgeDLL.DoCallback );
        gch = GCHandle.Alloc( fpInternal );

        // Create MWP appDLL, handing it the internal callback
        m_pMWPappDll = CMWPappDLL.Create( Marshal.GetFunctionPointerForDelegate( fpInternal ) );
    }

    unsafe void ReleaseResources()
    {
        // Release callback
        Console.WriteLine( "[managed] releasing callback mechanisms..." );
        // Each wrapper holds its own handle, freed by its first release only.
        if ( gch.IsAllocated )
        {
            gch.Free();
        }

        // Release MWP appDLL
        unsafe
        {
            CMWPappDLL * pCMWPAppDLL = m_pMWPappDll;
            // The argument 1 asks the native deleting destructor to also free the object's memory,
            // not just run its destructor.
            if ( pCMWPAppDLL != null )
            {
                pCMWPAppDLL->DeletingDestructor( 1u );
            }
        }
        // Clearing the field stops a second release from deleting the same native object twice.
        m_pMWPappDll = null;
    }

    // Method - Initialise the allocated model for engine use
    public unsafe void Initialise( string appPath, string dataPath )
    {
        // Both paths are copied to unmanaged ANSI buffers because the native side takes char
        // pointers; they exist only for this call.
        IntPtr appPathPtr = Marshal.StringToHGlobalAnsi( appPath );
        IntPtr dataPathPtr = Marshal.StringToHGlobalAnsi( dataPath );
        try
        {
            // Initialise strings to sequence of chars...
            sbyte * pAppPath = (sbyte *) appPathPtr.ToPointer();
            sbyte * pDataPath = (sbyte *) dataPathPtr.ToPointer();

            // Pass in data parameters etc...
            m_pMWPappDll->Initialise( pAppPath, pDataPath );
        }
        finally
        {
            // Deallocate Memory...
            Marshal.FreeHGlobal( appPathPtr );
            // Both buffers are freed even if the native call throws, so the native side must not
            // keep these pointers.
            Marshal.FreeHGlobal( dataPathPtr );
        }
    }

    // Method - Destroy this instance of the app...
    public unsafe void Destroy()
    {
        // Pass in data parameters etc...
        m_pMWPappDll->Destroy();
    }

    // Callback - Internal callback mechanism called by appDLL layer
    public static unsafe void DoCallback( sbyte * pchString )
    {    
        string pStrString = null;

        // Write appropriate debug output...
        Console.WriteLine( "Internal [managed] callback!" );

        // The pointer is read as a null-terminated ANSI string; a null pointer yields a null
        // string, which is then passed on to the handler.
        pStrString = Marshal.PtrToStringAnsi( ( IntPtr ) pchString );

        // Invoke external callback, passing me the callback type
        m_fpExternal.Invoke( pStrString );
    }

    // Boilerplate Implementation of Dispose Call
    protected virtual void Dispose( Boolean disposing )
    {
        // Release only runs when disposing is true; no finalizer calls this with false, so an
        // undisposed wrapper keeps its native object.
        if ( disposing )
        {
            // Release our unmanaged resources
            ReleaseResources();
        }
    }

    public void Dispose()
    {
        Dispose( true );
        GC.SuppressFinalize( this );
    }

    // Member for holding pointer to callback routine, ensure it AND its "this" is not GC'ed!
    private GCHandle gch = default( GCHandle );
    private static CallbackDelegateExternal m_fpExternal;
}
