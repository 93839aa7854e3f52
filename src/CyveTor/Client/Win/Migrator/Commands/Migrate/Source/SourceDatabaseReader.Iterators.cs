/*
 * Streams rows from the source database as objects through two hand-written iterator state
 * machines. One builds timeline shares from columns, and the other deserializes FreshBooks
 * per-project daily time-entry documents from JSON. On the first MoveNext each opens a logger
 * scope, checks the cancellation token, opens a connection through Owner and starts a query whose
 * text comes from StringResolver; each later call yields the next row. When rows run out, or on
 * any exception, the row reader, connection and scope are released in that order, and the state
 * field records which of them are held so Dispose frees just those.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Diagnostics;
using System.Threading;

using Newtonsoft.Json;

using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.FreshBooks;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Server;
using Oblatix.ManicTime.Common.Proxies.Interfaces.Logger;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
	public partial class SourceDatabaseReader
	{
		internal sealed partial class SourceTimelineShareEnumerator : IEnumerable<SourceTimelineShare>, IEnumerable, IEnumerator<SourceTimelineShare>, IDisposable, IEnumerator
		{
			/// <summary>
			/// State 0 starts the query, 1 resumes after a yielded row, and any other value returns
			/// false. Each resource is assigned before state moves on (-1 while opening the scope,
			/// -3 once it is held, -4 once the connection is held, -5 once rows are read), so a
			/// throw at any step disposes only what exists.
			/// </summary>
			bool IEnumerator.MoveNext()
			{
				try
				{
					switch (state)
					{
					case 0:
					{
						state = -1;
						disposable = Logger.BeginScope(StringResolver.GetString(2051), null);
						state = -3;
						cancelToken.ThrowIfCancellationRequested();
						string sql = StringResolver.GetString(2074);
						connection = Owner.OpenConnection(cancelToken);
						state = -4;
						rows = connection.Query(sql, Array.Empty<KeyValuePair<string, object>>()).GetEnumerator();
						state = -5;
						break;
					}
					case 1:
						// Setting -5 before reading means an exception from the next row or its
						// conversion disposes rows, connection and scope.
						state = -5;
						break;
					default:
						return false;
					}

					if (rows.MoveNext())
					{
						object[] row = rows.Current;
						// Columns are read by position; the first three must be boxed ints or the
						// cast throws, while a date column that holds no DateTime becomes null, so
						// a row (5, 2, 7, DBNull, d) gives Id 5, TimelineId 2, SharedByUserId 7,
						// ExportStart null and ExportEnd d.
						current = new SourceTimelineShare
						{
							Id = (int)row[0],
							TimelineId = (int)row[1],
							SharedByUserId = (int)row[2],
							ExportStart = row[3] as DateTime?,
							ExportEnd = row[4] as DateTime?
						};
						state = 1;
						return true;
					}

					// Each release helper lowers state before disposing, ending at -1, so a later
					// Dispose finds nothing left to free and MoveNext keeps returning false.
					DisposeRows();
					rows = null;
					CloseConnection();
					connection = null;
					DisposeResource();
					disposable = null;
					return false;
				}
				catch
				{
					((IDisposable)this).Dispose();
					throw;
				}
			}

			private void DisposeResource()
			{
				state = -1;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}

			private void CloseConnection()
			{
				state = -3;
				if (connection != null)
				{
					connection.Dispose();
				}
			}

			private void DisposeRows()
			{
				state = -4;
				if (rows != null)
				{
					rows.Dispose();
				}
			}

			SourceTimelineShare IEnumerator<SourceTimelineShare>.Current
			{
				[DebuggerHidden]
				get
				{
					return current;
				}
			}

			[DebuggerHidden]
			void IEnumerator.Reset()
			{
				throw new NotSupportedException();
			}

			object IEnumerator.Current
			{
				[DebuggerHidden]
				get
				{
					return current;
				}
			}

			[DebuggerHidden]
			IEnumerator<SourceTimelineShare> IEnumerable<SourceTimelineShare>.GetEnumerator()
			{
				SourceDatabaseReader.SourceTimelineShareEnumerator result;
				// The instance itself is returned only while its state is -2 and on the thread
				// that created it; otherwise a fresh iterator in state 0 sharing Owner is made, so
				// each enumeration runs its own query on its own connection.
				if (state == -2 && initialThreadId == Thread.CurrentThread.ManagedThreadId)
				{
					state = 0;
					result = this;
				}
				else
				{
					result = new SourceDatabaseReader.SourceTimelineShareEnumerator(0);
					result.Owner = Owner;
				}
				result.cancelToken = Token;
				return result;
			}

			[DebuggerHidden]
			IEnumerator IEnumerable.GetEnumerator()
			{
				return ((IEnumerable<SourceTimelineShare>)this).GetEnumerator();
			}
		}

		internal sealed class FreshBooksDailyTimeEntryPerProjectDocumentsIterator : IEnumerable<SourceFreshBooksDailyTimeEntryPerProjectDocument>, IEnumerable, IEnumerator<SourceFreshBooksDailyTimeEntryPerProjectDocument>, IDisposable, IEnumerator
		{
			/// <summary>
			/// GetEnumerator reuses the instance only at -2; 0 is ready to start, -1 holds nothing,
			/// -3 holds the scope, -4 adds the connection, and -5 and 1 hold all three, 1 meaning a
			/// row was just yielded.
			/// </summary>
			private int state;

			private SourceFreshBooksDailyTimeEntryPerProjectDocument current;

			private int initialThreadId;

			public SourceDatabaseReader Owner;

			private CancellationToken cancelToken;

			/// <summary>
			/// GetEnumerator copies this into cancelToken, the value MoveNext checks and passes to
			/// OpenConnection.
			/// </summary>
			public CancellationToken Token;

			private IDisposable disposable;

			private SqlCeConnection connection;

			private IEnumerator<object[]> rows;

			[DebuggerHidden]
			public FreshBooksDailyTimeEntryPerProjectDocumentsIterator(int initialState)
			{
				state = initialState;
				initialThreadId = Thread.CurrentThread.ManagedThreadId;
			}

			[DebuggerHidden]
			void IDisposable.Dispose()
			{
				int previousState = state;
				// States other than -3, -4, -5 and 1 hold nothing. The nested finally blocks
				// release rows, then the connection, then the scope, each still running if an
				// earlier release throws; state -4, for example, skips rows and disposes the
				// connection and scope.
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

			bool IEnumerator.MoveNext()
			{
				try
				{
					switch (state)
					{
					case 0:
					{
						state = -1;
						disposable = Logger.BeginScope(StringResolver.GetString(2409), null);
						state = -3;
						cancelToken.ThrowIfCancellationRequested();
						string sql = StringResolver.GetString(2296);
						connection = Owner.OpenConnection(cancelToken);
						state = -4;
						rows = connection.Query(sql, Array.Empty<KeyValuePair<string, object>>()).GetEnumerator();
						state = -5;
						break;
					}
					case 1:
						state = -5;
						break;
					default:
						return false;
					}

					if (rows.MoveNext())
					{
						object[] row = rows.Current;
						// Column 0 holds the document as JSON and is deserialized with the shared
						// settings; columns 1 and 2 then overwrite ClientName and ProjectName, so
						// those values come from the query, not the JSON.
						SourceFreshBooksDailyTimeEntryPerProjectDocument sourceFreshBooksDailyTimeEntryPerProjectDocument = JsonConvert.DeserializeObject<SourceFreshBooksDailyTimeEntryPerProjectDocument>(row[0] as string, JsonHelpers.CommonJsonSerializerSettings);
						sourceFreshBooksDailyTimeEntryPerProjectDocument.ClientName = row[1] as string;
						sourceFreshBooksDailyTimeEntryPerProjectDocument.ProjectName = row[2] as string;
						current = sourceFreshBooksDailyTimeEntryPerProjectDocument;
						state = 1;
						return true;
					}

					DisposeRows();
					rows = null;
					CloseConnection();
					connection = null;
					DisposeResource();
					disposable = null;
					return false;
				}
				catch
				{
					((IDisposable)this).Dispose();
					throw;
				}
			}

			private void DisposeResource()
			{
				state = -1;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}

			private void CloseConnection()
			{
				state = -3;
				if (connection != null)
				{
					connection.Dispose();
				}
			}

			private void DisposeRows()
			{
				state = -4;
				if (rows != null)
				{
					rows.Dispose();
				}
			}

			SourceFreshBooksDailyTimeEntryPerProjectDocument IEnumerator<SourceFreshBooksDailyTimeEntryPerProjectDocument>.Current
			{
				[DebuggerHidden]
				get
				{
					return current;
				}
			}

			[DebuggerHidden]
			void IEnumerator.Reset()
			{
				// A consumed iterator can't be rewound; calling GetEnumerator again yields a new
				// iterator that runs the query again.
				throw new NotSupportedException();
			}

			object IEnumerator.Current
			{
				[DebuggerHidden]
				get
				{
					return current;
				}
			}

			[DebuggerHidden]
			IEnumerator<SourceFreshBooksDailyTimeEntryPerProjectDocument> IEnumerable<SourceFreshBooksDailyTimeEntryPerProjectDocument>.GetEnumerator()
			{
				SourceDatabaseReader.FreshBooksDailyTimeEntryPerProjectDocumentsIterator result;
				if (state == -2 && initialThreadId == Thread.CurrentThread.ManagedThreadId)
				{
					state = 0;
					result = this;
				}
				else
				{
					result = new SourceDatabaseReader.FreshBooksDailyTimeEntryPerProjectDocumentsIterator(0);
					result.Owner = Owner;
				}
				result.cancelToken = Token;
				return result;
			}

			[DebuggerHidden]
			IEnumerator IEnumerable.GetEnumerator()
			{
				return ((IEnumerable<SourceFreshBooksDailyTimeEntryPerProjectDocument>)this).GetEnumerator();
			}
		}
	}
}
