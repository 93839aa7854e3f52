-- Sample source database (made-up data) for the SQL CE stand-in: `sqlite3 <source file> < stubs/sample-source.sql`.
-- The reader maps columns to objects BY POSITION (see stubs/Oblatix.Database/SqlCeConnectionExtensions.cs),
-- so where the given SQL's column names and the model disagree, a column holds the value of the model
-- member at its position; the comment above each table says so. Declared types are what SQL CE gives back.
-- No password: the file has no __SqlCePassword table. To give it the password "secret", add
--   CREATE TABLE __SqlCePassword (Value NVARCHAR(256)); INSERT INTO __SqlCePassword VALUES ('<md5>');
-- with <md5> = the connection-string password the program makes of it: `printf 'secret\0' | md5sum`.

-- Settings; Value comes first because "SELECT * ... ExecuteScalar" reads the first column.
CREATE TABLE Setting (Value NTEXT, Name NVARCHAR(256));
INSERT INTO Setting VALUES ('{"DatabaseId":"4f6c2a9e-7d51-4b8a-9c3e-2a1b5d7e8f90","InstanceName":"/home/sample/TimeData","IsDefaultInstanceName":false}', 'DatabaseSettings');
INSERT INTO Setting VALUES ('{"PinnedTags":[{"Tags":["Acme Ltd","Website"],"Notes":"redesign"},{"Tags":["Internal","Meetings"],"Notes":null}]}', 'PinnedTags');
INSERT INTO Setting VALUES ('{"Tags":["Acme Ltd","Website"],"Notes":"homepage"}', 'ActiveTagController_LastTag');
INSERT INTO Setting VALUES ('{"Tags":["Internal","Admin"],"Notes":"invoices"}', 'ActiveTagController_StopwatchTag');
INSERT INTO Setting VALUES ('{"DurationList":[{"Key":"Short break","Value":"00:05:00"},{"Key":"Focus","Value":"00:50:00"}]}', 'ActiveTagController_TimerDurations');

CREATE TABLE LastPomodoroTags (id INT, jsonData NTEXT);
INSERT INTO LastPomodoroTags VALUES (0, '{"WorkTag":{"Tags":["Acme Ltd","Website"],"Notes":"focus"},"BreakTag":{"Tags":["Break"],"Notes":null}}');

CREATE TABLE RecentSearches (id INT, jsonData NTEXT);
INSERT INTO RecentSearches VALUES (0, '{"Searches":["invoice","Acme Ltd","standup"]}');

CREATE TABLE QuickBooksExportSettings (id INT, jsonData NTEXT);
INSERT INTO QuickBooksExportSettings VALUES (0, '{"IncludePendingInvoices":true,"CommisionItemReference":"41","TipsItemReference":"42","FuelChargeItemReference":"43","TransportationChargeItemReference":"44","ValuationChargeItemReference":"45","SurchargeInsuranceItemReference":"46","CODChargeItemReference":"47","NonBarCodeChargeItemReference":"48","HandlingChargeItemReference":"49","BookingFeeItemReference":"50","PackingFeeItemReference":"51","MultipleShipmentChargeItemReference":"52"}');

-- Sequence start values, by name.
CREATE TABLE Sequences (colName NVARCHAR(256), startValue INT);
INSERT INTO Sequences VALUES ('#5843', 1200);

-- Timelines. By position: TimelineId, TimelineKey = type (schema) name, FolderId = display name (it
-- joins Folder.FolderId, so it is that folder's number), ShortName = display order, Name = generic type
-- name, Significance = source type name, Description = source address, CreateTime = update interval,
-- UpdateTime = resource value (text data).
CREATE TABLE Timeline (TimelineId INT, TimelineKey NVARCHAR(256), FolderId NVARCHAR(256), ShortName INT, Name NVARCHAR(256), Significance NVARCHAR(256), Description NVARCHAR(512), CreateTime INT, UpdateTime NTEXT, IsDeleted BIT, [Key] NVARCHAR(256));
INSERT INTO Timeline VALUES (1, 'Applications', '1', 1, 'Applications', 'Local', 'local', 0, NULL, 0, 'tl-applications');
INSERT INTO Timeline VALUES (2, 'ComputerUsage', '2', 2, 'ComputerUsage', 'Local', 'local', 0, NULL, 0, 'tl-computer-usage');
INSERT INTO Timeline VALUES (3, 'Documents', '3', 3, 'Documents', 'Local', 'local', 0, NULL, 0, 'tl-documents');
INSERT INTO Timeline VALUES (4, 'Calendar', '4', 4, 'Calendar', 'OutlookCalendar', 'outlook:calendar', 900000, '{"Subject":"Weekly planning","RecurringState":1}', 0, 'tl-outlook');
INSERT INTO Timeline VALUES (5, 'Calendar', '5', 5, 'Calendar', 'Moves', 'moves:sample', 900000, '{"Activity":"walking","Platform":"android"}', 0, 'tl-moves');
INSERT INTO Timeline VALUES (7, 'Calendar', '7', 7, 'Calendar', 'GoogleCalendar', 'google:sample', 900000, '{"SourceAddress":"sample@example.com","RecurringState":0,"Url":"https://calendar.example.com/sample/basic.ics"}', 0, 'tl-google');
INSERT INTO Timeline VALUES (8, 'Calendar', '8', 8, 'Calendar', 'SkypeCalls', 'skype:sample', 900000, NULL, 0, 'tl-skype');
INSERT INTO Timeline VALUES (9, 'Calendar', '9', 9, 'Calendar', 'ExchangeCalendar', 'https://mail.example.com/ews', 900000, '{"HoldState":2,"Subject":"Customer call","Attendees":["ann@example.com","bob@example.com"],"RecurringState":0}', 0, 'tl-exchange');
INSERT INTO Timeline VALUES (10, 'Calendar', '10', 10, 'Calendar', 'ExchangeConversationHistoryCalls', 'https://mail.example.com/ews', 900000, '{"Incoming":{"Subject":"Support call","Participants":["carol@example.com"]}}', 0, 'tl-calls');
INSERT INTO Timeline VALUES (11, 'Tags', '11', 11, 'Tags', 'AutoTagTimeline', 'autotag:projects', 1800000, '{"UpdateInterval":600000,"Activity":"Unassigned","TContainer":", ","TitleRegex":"^(?<tag>[A-Z]+-[0-9]+)","RunningToCurrentTime":true,"DeleteUnmatched":false}', 0, 'tl-autotag');
-- A server timeline: "server id#key of a timeline migrated before it#computer" (here the Google one).
INSERT INTO Timeline VALUES (14, 'Calendar', '6', 14, 'Calendar', 'ServerTimeline', '1#sample@example.com#sample-pc', 300000, NULL, 0, 'tl-server');
-- A server timeline whose address the server helper rejects (it is not "server#key#name").
INSERT INTO Timeline VALUES (12, 'Applications', '12', 12, 'Applications', 'ServerTimeline', 'not-a-server-address', 300000, NULL, 0, 'tl-server-bad');
INSERT INTO Timeline VALUES (13, 'Applications', '1', 13, 'Applications', 'Local', 'local', 0, NULL, 1, 'tl-deleted');

-- Folders. By position: FolderId, FolderKey = display name, FolderType = color, Name = key.
CREATE TABLE Folder (FolderId INT, FolderKey NVARCHAR(256), FolderType INT, Name NVARCHAR(256), Significance INT, [Order] INT);
INSERT INTO Folder VALUES (1, 'Applications', 3381759, 'folder-applications', 1, 1);
INSERT INTO Folder VALUES (2, 'Computer usage', 10079232, 'folder-computer-usage', 1, 2);
INSERT INTO Folder VALUES (3, 'Documents', 16750848, 'folder-documents', 1, 3);
INSERT INTO Folder VALUES (4, 'Outlook', 26316, 'folder-outlook', 1, 4);
INSERT INTO Folder VALUES (5, 'Moves', 52224, 'folder-moves', 1, 5);
INSERT INTO Folder VALUES (6, 'Server', 6710886, 'folder-server', 1, 6);
INSERT INTO Folder VALUES (7, 'Google', 14431557, 'folder-google', 1, 7);
INSERT INTO Folder VALUES (8, 'Skype', 45300, 'folder-skype', 1, 8);
INSERT INTO Folder VALUES (9, 'Exchange', 29127, 'folder-exchange', 1, 9);
INSERT INTO Folder VALUES (10, 'Calls', 10027008, 'folder-calls', 1, 10);
INSERT INTO Folder VALUES (11, 'Auto tags', 16776960, 'folder-autotag', 1, 11);
INSERT INTO Folder VALUES (12, 'Old server', 8421504, 'folder-server-old', 1, 12);
INSERT INTO Folder VALUES (20, 'Web sites', 255, '9d3042714ab9559bdd0765486151e944', 1, 20);
INSERT INTO Folder VALUES (21, 'Files', 65280, '24478fd6bb4b3edb9c168920bba4d5ad', 1, 21);
INSERT INTO Folder VALUES (22, 'example.com', 255, 'folder-example-com', 1, 22);
INSERT INTO Folder VALUES (23, 'Reports', 65280, 'folder-reports', 1, 23);

-- Folder tree for the folder queries by key and by id: [Key] is the folder key hash (the document
-- folders Web sites and Files, whose key by position in Folder.Name is the same hash) or the folder id.
CREATE TABLE FolderRelation (FolderId INT, ParentId INT, [Key] NVARCHAR(256));
INSERT INTO FolderRelation VALUES (20, NULL, '9d3042714ab9559bdd0765486151e944');
INSERT INTO FolderRelation VALUES (21, NULL, '24478fd6bb4b3edb9c168920bba4d5ad');
INSERT INTO FolderRelation VALUES (22, 20, '22');
INSERT INTO FolderRelation VALUES (23, 21, '23');

-- Links a timeline to its group lists: the activity query takes activities whose FolderId (= group
-- list id) is linked here.
CREATE TABLE FolderLink (FolderId INT, TimelineId INT);
INSERT INTO FolderLink VALUES (300, 1);
INSERT INTO FolderLink VALUES (301, 2);
INSERT INTO FolderLink VALUES (302, 1);

-- Groups. By position: GroupTreeId = group id, GroupKey = display name, GroupId = color (groups are
-- gathered by it, so each is unique), TimelineId = 16px icon, ListId = 32px icon,
-- TimelineAttributeType = folder id, ParentId = text data (NULL: the query keeps only roots),
-- AllowBreaks = key, MaximumBreakDuration = delete when not used, OverlapsParent = skip color.
CREATE TABLE GroupTree (GroupTreeId INT, GroupKey NVARCHAR(256), GroupId INT, TimelineId IMAGE, ListId IMAGE, TimelineAttributeType INT, ParentId NVARCHAR(256), AllowBreaks NVARCHAR(256), MaximumBreakDuration BIT, OverlapsParent BIT, [Order] INT, GroupType INT, Significance INT, Configuration NTEXT, [Description] NVARCHAR(512));
INSERT INTO GroupTree VALUES (1, 'Development', 3381759, X'89504E470D0A1A0A', NULL, NULL, NULL, 'group-development', 0, 0, 1, 0, 1, NULL, NULL);
INSERT INTO GroupTree VALUES (2, 'Active', 65280, NULL, NULL, NULL, NULL, '3007ca130d814274fbbb05e38bceb52d', 0, 0, 1, 0, 1, NULL, NULL);
INSERT INTO GroupTree VALUES (40, 'Away', 16776960, NULL, NULL, NULL, NULL, 'fe3018ed18c697203caad563bcba2c38', 0, 0, 2, 0, 1, NULL, NULL);
INSERT INTO GroupTree VALUES (41, 'Session locked', 8421504, NULL, NULL, NULL, NULL, '88dafae23a39fd0fc2f4543964747895', 0, 0, 3, 0, 1, NULL, NULL);
INSERT INTO GroupTree VALUES (42, 'Power off', 0, NULL, NULL, NULL, NULL, '0ff4bafa0edcc29954dbfff650a42128', 0, 1, 4, 0, 1, NULL, NULL);
INSERT INTO GroupTree VALUES (3, 'report.docx', 16750848, NULL, NULL, 23, NULL, 'group-report-docx', 1, 0, 1, 1, 1, NULL, NULL);
INSERT INTO GroupTree VALUES (4, 'Weekly planning', 26316, NULL, NULL, NULL, NULL, 'group-weekly-planning', 1, 0, 1, 0, 1, NULL, NULL);
INSERT INTO GroupTree VALUES (30, 'Standup', 16711680, X'89504E470D0A1A0A', X'89504E470D0A1A0A', NULL, NULL, 'group-standup', 0, 0, 2, 0, 1, NULL, NULL);
INSERT INTO GroupTree VALUES (31, 'Planning', 255, NULL, NULL, NULL, NULL, 'group-planning', 1, 1, 3, 0, 1, NULL, NULL);

-- Keys (hashes) of the computer-usage groups Active, Away, Session locked, Power off: GroupNodeId is the group id.
CREATE TABLE GroupNode (GroupNodeId INT, NodeKey NVARCHAR(256));
INSERT INTO GroupNode VALUES (2, '3007ca130d814274fbbb05e38bceb52d');
INSERT INTO GroupNode VALUES (40, 'fe3018ed18c697203caad563bcba2c38');
INSERT INTO GroupNode VALUES (41, '88dafae23a39fd0fc2f4543964747895');
INSERT INTO GroupNode VALUES (42, '0ff4bafa0edcc29954dbfff650a42128');

-- Group lists. By position: GroupListId, [Key] = delete when not used, Name = color, GroupId = the
-- list's group ids ("30,31"). 302 has the members of 300, so the two become one group list.
CREATE TABLE GroupList (GroupListId INT, [Key] BIT, Name INT, GroupId NVARCHAR(256), TimelineId INT, ListType INT, Options NVARCHAR(256), [Order] INT);
INSERT INTO GroupList VALUES (300, 0, 16711680, '30,31', 1, 0, NULL, 1);
INSERT INTO GroupList VALUES (301, 1, NULL, '40,41', 2, 0, NULL, 2);
INSERT INTO GroupList VALUES (302, 0, 16711680, '30,31', 1, 0, NULL, 3);

-- Activities. By position: ActivityId, Key = display name, TimelineId = group id, FolderId = group list
-- id, ActivityType = start time, StartTime = end time, EndTime = text data (XML). The query takes a
-- timeline's activities by TimelineId (so their group is the timeline's own group, same id) and, through
-- FolderLink, those of its group lists (these need text data, which the query compares with the end time).
-- A foreignkey element in the text data names an activity of the Applications timeline.
CREATE TABLE Activity (ActivityId INT, [Key] NVARCHAR(256), TimelineId INT, FolderId INT, ActivityType DATETIME, StartTime DATETIME, EndTime NTEXT, Text NVARCHAR(256), Tag NVARCHAR(256), Context NVARCHAR(256), HasContext BIT, Source NVARCHAR(256), Deleted BIT, ContentRevision INT, UpdateTime DATETIME);
INSERT INTO Activity VALUES (1001, 'Editing code', 1, NULL, '2024-03-04 09:00:00', '2024-03-04 09:45:00', '<d><title>main.cs - editor</title><process>editor</process></d>', NULL, NULL, NULL, 0, NULL, 0, 1, '2024-03-04 09:45:00');
INSERT INTO Activity VALUES (1002, 'Code review', 1, NULL, '2024-03-04 10:00:00', '2024-03-04 10:30:00', NULL, NULL, NULL, NULL, 0, NULL, 0, 1, '2024-03-04 10:30:00');
INSERT INTO Activity VALUES (1003, 'Standup', 30, 300, '2024-03-04 10:30:00', '2024-03-04 10:45:00', '<d><location>Room 2</location></d>', NULL, NULL, NULL, 0, NULL, 0, 1, '2024-03-04 10:45:00');
INSERT INTO Activity VALUES (1004, 'Sprint planning', 31, 300, '2024-03-04 11:00:00', '2024-03-04 12:00:00', '<d><location>Room 1</location></d>', NULL, NULL, NULL, 0, NULL, 0, 1, '2024-03-04 12:00:00');
INSERT INTO Activity VALUES (1005, 'Retrospective', 31, 302, '2024-03-04 16:00:00', '2024-03-04 16:30:00', '<d><location>Room 1</location></d>', NULL, NULL, NULL, 0, NULL, 0, 1, '2024-03-04 16:30:00');
INSERT INTO Activity VALUES (2001, 'Active', 2, NULL, '2024-03-04 08:55:00', '2024-03-04 12:00:00', NULL, NULL, NULL, NULL, 0, NULL, 0, 1, '2024-03-04 12:00:00');
INSERT INTO Activity VALUES (2002, 'Away', 40, 301, '2024-03-04 12:00:00', '2024-03-04 12:40:00', '<d><note>lunch</note></d>', NULL, NULL, NULL, 0, NULL, 0, 1, '2024-03-04 12:40:00');
INSERT INTO Activity VALUES (2003, 'Session locked', 41, 301, '2024-03-04 12:40:00', '2024-03-04 12:45:00', '<d><note>locked</note></d>', NULL, NULL, NULL, 0, NULL, 0, 1, '2024-03-04 12:45:00');
INSERT INTO Activity VALUES (3001, 'report.docx', 3, NULL, '2024-03-04 13:00:00', '2024-03-04 14:00:00', '<d><path>/home/sample/Reports/report.docx</path><foreignkey>1001</foreignkey></d>', NULL, NULL, NULL, 0, NULL, 0, 1, '2024-03-04 14:00:00');
INSERT INTO Activity VALUES (4001, 'Weekly planning', 4, NULL, '2024-03-05 09:00:00', '2024-03-05 10:00:00', '<d><subject>Weekly planning</subject></d>', NULL, NULL, NULL, 0, NULL, 0, 1, '2024-03-05 10:00:00');

-- Statistics (as the statistics readers select them).
CREATE TABLE ActivityGroup (ActivityId INT, GroupId INT);
INSERT INTO ActivityGroup VALUES (1001, 1);
INSERT INTO ActivityGroup VALUES (1003, 30);
CREATE TABLE Job ([RowCount] INT, TimelineId INT, [State] INT);
INSERT INTO Job VALUES (120, 1, 1);
CREATE TABLE TimelineImport (ActivityTotal INT, TimelineId INT, [State] INT);
INSERT INTO TimelineImport VALUES (40, 2, 1);
CREATE TABLE SettingOverride (Instance INT, Name NVARCHAR(256));
INSERT INTO SettingOverride VALUES (2, 'DataModel_Realtime');
CREATE TABLE Tag (TagId INT, FolderId INT);
INSERT INTO Tag VALUES (1, 1);
INSERT INTO Tag VALUES (2, 4);
CREATE TABLE [Group] ([Key] NVARCHAR(256), DefaultConfiguration NTEXT);
INSERT INTO [Group] VALUES ('Development', '{"Color":3381759}');
CREATE TABLE Statistics (Id INT, Comment NVARCHAR(256), TimelineTagId INT, GroupId INT, Name NVARCHAR(256), StatisticsDefault INT, Color INT);
INSERT INTO Statistics VALUES (1, 'Time per project', 1, 1, 'Projects', 1, 3381759);
INSERT INTO Statistics VALUES (2, 'Away time', 2, NULL, 'Away', 0, 16776960);
CREATE TABLE StatisticsGroups (Id INT, StatisticsGroupId INT, Name NVARCHAR(256), Color NVARCHAR(32));
INSERT INTO StatisticsGroups VALUES (1, 1, 'Work', '3381759');
INSERT INTO StatisticsGroups VALUES (2, 1, 'Breaks', '16776960');
CREATE TABLE StatisticsGroup (Id INT, StatisticsGroupType INT, GraphType INT, TimelineId INT, Name NVARCHAR(256), GroupBy INT, Color INT, UpdatedTimestamp INT, TopCount INT, TopType NVARCHAR(64), FolderKey NVARCHAR(256), Operator NVARCHAR(16), IsHidden BIT, ChartType INT, DisplayOrder INT, IsEnabled BIT, ParentId INT);
INSERT INTO StatisticsGroup VALUES (1, 0, 1, 1, 'Work', 0, 3381759, 1709546400, 10, 'Tags', 'folder-applications', 'Or', 0, 1, 1, 1, 0);
INSERT INTO StatisticsGroup VALUES (2, 1, NULL, 2, 'Computer usage', 1, 65280, 1709546400, 5, 'Groups', 'folder-computer-usage', 'And', 0, 0, 2, 1, 1);

-- Timesheets. By position (settable members in order): TimelineId = date range (JSON),
-- LastActiveTimeSheetKey = total by, BillingDaysTimeSheetKey = columns (JSON), IsMonday = selected
-- timelines (JSON, source timeline ids). TimeSheets holds whole JSON documents.
CREATE TABLE TimelineSetting (TimelineId NTEXT, LastActiveTimeSheetKey INT, BillingDaysTimeSheetKey NTEXT, IsMonday NTEXT);
INSERT INTO TimelineSetting VALUES ('{"DateRangeType":"Month","From":0,"To":0}', 2, '{"IncludeComments":true,"HideZeroResultColumns":true,"ColumnTypes":[0,2,3]}', '{"SelectedTimelines":["1","4"]}');
INSERT INTO TimelineSetting VALUES ('{"DateRangeType":"Custom","From":-7,"To":0}', 1, '{"IncludeComments":false,"HideZeroResultColumns":false,"ColumnTypes":[0]}', '{"SelectedTimelines":["2"]}');
CREATE TABLE TimeSheets (jsonData NTEXT);
INSERT INTO TimeSheets VALUES ('{"DateRangeViewSave":{"DateRangeType":"Month","From":0,"To":0},"TotalByViewSave":"Week","ColumnsViewSave":{"IncludeComments":true,"HideZeroResultColumns":true,"ColumnTypes":[0,2,3]},"TimelineSelectViewSave":{"SelectedTimelines":["1","4"]},"RoundViewSave":{"EnableRounding":true,"RoundingPrecision":15,"RoundingOption":0,"NeverRoundToZero":true},"Filter":"Acme","UseTimeFormat":true,"Name":"Monthly billing","NameTranslationKey":null}');

-- Tag shortcuts: JSON documents, and the key/tag table.
CREATE TABLE TagShortcuts (jsonData NTEXT);
INSERT INTO TagShortcuts VALUES ('{"TagGroups":["Acme Ltd","Website"],"Notes":"quick","Key":"w"}');
INSERT INTO TagShortcuts VALUES ('{"TagGroups":["Internal","Meetings"],"Notes":null,"Key":"m"}');
CREATE TABLE TagShortcut (ShortcutId INT, TagId INT, Shortcut NVARCHAR(16));
INSERT INTO TagShortcut VALUES (1, 1, 'w');

-- Servers: the first (with a password, "pass994" in the old store's cipher) is the primary one.
CREATE TABLE Servers (OfflineSince DATETIME, Url NVARCHAR(512), LastConnectionError NVARCHAR(512), Password NVARCHAR(256), SettingsId INT, LastSyncDocuments DATETIME, NeedSendZip BIT, LastSaveUserUninstall DATETIME, ManagementUrl NVARCHAR(512), PluginId INT);
INSERT INTO Servers VALUES (NULL, 'https://time.example.com', NULL, 'Q=oWx$Us', 1, '2024-03-04 08:00:00', 0, NULL, 'https://time.example.com/manage', 1);
INSERT INTO Servers VALUES ('2024-02-01 10:00:00', 'https://old.example.com', 'Connection refused', NULL, 2, NULL, 1, NULL, NULL, 2);
CREATE TABLE ServerSettings ([Key] NVARCHAR(256), Value NTEXT, Id INT);
INSERT INTO ServerSettings VALUES ('SyncInterval', '300', 1);
INSERT INTO ServerSettings VALUES ('UploadScreenshots', 'false', 1);

-- Tag source instances and their tag caches, laid out for the plain SQL: each instance's members are the
-- elements of its settings XML; a cache points at its instance through InstanceId.
CREATE TABLE TagSourceInstances (InstanceId INT, Kind INT, SettingsXml NTEXT, CreationDate DATETIME, Id INT);
INSERT INTO TagSourceInstances VALUES (11, 3, '<TagSourceInstance><ServiceProviderId>sample/csv-tags</ServiceProviderId><Name>Project list</Name><StartingTags>Acme Ltd</StartingTags><StartingTags>Website</StartingTags><IsApprovedTagSource>true</IsApprovedTagSource><SerializedSettings>{"Path":"/home/sample/projects.csv"}</SerializedSettings></TagSourceInstance>', '2024-01-10 09:00:00', 1);
INSERT INTO TagSourceInstances VALUES (12, 5, '<TagSourceInstance><ServiceProviderId>sample/calendar-tags</ServiceProviderId><Name>Calendar tags</Name><IsApprovedTagSource>false</IsApprovedTagSource></TagSourceInstance>', '2024-02-01 09:00:00', 2);
INSERT INTO TagSourceInstances VALUES (13, 3, '<TagSourceInstance><ServiceProviderId>ann/jira-tags</ServiceProviderId><Name>Jira issues</Name><StartingTags>Globex</StartingTags><IsApprovedTagSource>true</IsApprovedTagSource></TagSourceInstance>', '2024-03-01 09:00:00', 3);
CREATE TABLE TagSourceInstancesCache (InstanceId INT, Kind INT, CacheData NTEXT, StartTime DATETIME, Id INT);
INSERT INTO TagSourceInstancesCache VALUES (11, 3, '<Cache><Tags><Tags>Acme Ltd</Tags><Tags>Website</Tags><Notes>homepage</Notes></Tags><Tags><Tags>Acme Ltd</Tags><Tags>Support</Tags></Tags></Cache>', '2024-03-04 12:00:00', 1);
INSERT INTO TagSourceInstancesCache VALUES (13, 3, '<Cache><Tags><Tags>GLX-12</Tags></Tags></Cache>', '2024-03-06 12:00:00', 2);

CREATE TABLE FreshBooksDailyTimeEntryPerProjectDocuments (ProjectId INT, Hours NVARCHAR(32), DateReported DATETIME, Id INT);
INSERT INTO FreshBooksDailyTimeEntryPerProjectDocuments VALUES (7, '2.5', '2024-03-04 00:00:00', 1);
