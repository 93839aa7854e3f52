/*
 * Part of a timeline share enumerator kept as an explicit state machine that holds an int state,
 * the current share, a disposable, a SqlCe connection and a row enumerator.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Diagnostics;
using System.Threading;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Server;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
	public partial class SourceDatabaseReader
	{
		internal sealed partial class SourceTimelineShareEnumerator
		{
			private int state;

			private SourceTimelineShare current;

			private int initialThreadId;

			public SourceDatabaseReader Owner;

			private CancellationToken cancelToken;

			public CancellationToken Token;

			private IDisposable disposable;

			private SqlCeConnection connection;

			private IEnumerator<object[]> rows;

			[DebuggerHidden]
			public SourceTimelineShareEnumerator(int initialState)
			{
				state = initialState;
				initialThreadId = Thread.CurrentThread.ManagedThreadId;
			}

			[DebuggerHidden]
			void IDisposable.Dispose()
			{
				int previousState = state;
				// Only states -3, -4, -5 and 1 hold resources. State -3 releases just the outer
				// resource, -4 also closes the connection, and -5 and 1 dispose the rows first.
				// The nested finally blocks make each later release run even if an earlier one
				// throws.
				if (previousState != -3 && previousState != -4 && previousState != -5 && previousState != 1)
				{
					return;
				}
				try
				{
					if (previousState != -4 && previousState != -5 && previousState != 1)
					{
						return;
					}
					try
					{
						if (previousState == -5 || previousState == 1)
						{
							DisposeRows();
						}
					}
					finally
					{
						CloseConnection();
					}
				}
				finally
				{
					DisposeResource();
				}
			}
		}
	}
}
