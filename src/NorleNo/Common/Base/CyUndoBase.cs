/*
 * Contracts for undo support. An ICyUndoHost tracks the modified state and registers ICyUndoObj
 * instances by integer id. Each object holds its host and performs insert, remove and modify steps
 * against a given host. ICyUndoAction applies insert, remove and update steps to copyable
 * ICyUndoData.
 */
using System;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Base
{
	public interface ICyUndoSession : IDisposable
	{
		bool Cancel { get; set; }
	}
	public interface ICyUndoHelper
	{
		void DoingUndoInsert();
		void DoingUndoRemove();
		void DoingUndoModify();
	}

	public interface ICyUndoData
	{
		ICyUndoData CopyForUndo();
	}

	public interface ICyUndoAction<Tdata, Ttag> where Tdata : ICyUndoData
	{
		void RemoveItem( Tdata data, Ttag tag );
		void InsertItem( Tdata data, Ttag tag );
		void UpdateItem( Tdata activeData, Tdata updatedData, Ttag tag );
	}

	/// <summary>
	/// This interface, ICyUndoHost&lt;T&gt; and ICyUndoObj each carry a fixed GuidAttribute, which
	/// sets their Type.GUID. Changing the string changes that identity.
	/// </summary>
	[CyTypeMapper]
	[Guid( "5548ee25-f70d-4253-a129-443012d234ea" )]
	public interface ICyUndoHost
	{
		bool IsInUndoApply { get; }
		void StartingUndoApply();
		void FinishedUndoApply();
		void StoppingSession( bool isInSession );
		bool IsModified { get; }
		object EditorForUndo { get; set; }
		bool IsAssertIfModify { get; set; }
		void SetIsModified( ICyUndoObj obj );
		void SetIsModifiedState( bool state );
		ICyUndoObj GetUndoObj( int id );
		void SetUndoObj( ICyUndoObj obj );
		void UnsetUndoObj( ICyUndoObj obj );
		int GetNextUndoObjId { get; }
	}

	[Guid( "7771cf15-5857-4f39-934f-e4b6c1f27fb7" )]
	[CyTypeMapper]
	public interface ICyUndoHost<T> : ICyUndoHost where T : ICyUndoObj
	{
		T UndoInsert( T obj );
		T UndoRemove( T obj );
		T UndoModify( T obj );
	}

	[Guid( "503b7310-0c06-4faa-8703-6b3c09efd29d" )]
	[CyTypeMapper]
	public interface ICyUndoObj
	{
		int UndoObjId { get; set; }
		ICyUndoHost UndoHost { get; set; }
		void SetIsModified();
		ICyUndoObj UndoInsert( ICyUndoHost host );
		ICyUndoObj UndoRemove( ICyUndoHost host );
		ICyUndoObj UndoModify( ICyUndoHost host );
		ICyUndoObj CopyForUndo();
		void RemoveFromHost( ICyUndoHost host );
	}
}
