/*
 * After the first delegate, each one takes the listener pointer as its first argument and matches
 * one ISaves method by name; System supplies IntPtr.
 */
using System;

namespace adsystem {

// Native callbacks of the saves module, registered by adsystem.Saves through Saves_Callbacks.
public delegate IntPtr AdSystemSavesCreateByteArray(IntPtr data, int size);
public delegate void AdSystemOnSavesModuleReady(IntPtr listener);
public delegate void AdSystemOnPlayerConnect(IntPtr listener, string playerId);
public delegate void AdSystemOnPlayerDisconnect(IntPtr listener);
public delegate void AdSystemOnPlayerConnectionError(IntPtr listener);
public delegate void AdSystemOnSavesConnectionError(IntPtr listener);
/// <summary>
/// The conflict data comes as a pointer plus cdsize bytes, while ISaves.OnSavesConflict receives a
/// byte array.
/// </summary>
public delegate void AdSystemOnSavesConflict(IntPtr listener, int conflictId, IntPtr conflictData, int cdsize, int conflictTimestamp, string conflictDeviceId);
/// <summary>
/// The state arrives as an int, which ESaveState is cast from.
/// </summary>
public delegate void AdSystemOnSavesStateChange(IntPtr listener, int state);

}
