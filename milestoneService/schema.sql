-- Tables of the service's SQLite database; run when the database file is created.
-- Names, groups, plates and remarks are stored as the clients send them (Base64 of UTF-8).
CREATE TABLE IF NOT EXISTS PoliceInfo (PoliceID TEXT, PoliceName TEXT, PoliceGroup TEXT);
CREATE TABLE IF NOT EXISTS PoliceGroupName (GroupName TEXT);
CREATE TABLE IF NOT EXISTS BlackListName (BlackListNameIndex INTEGER PRIMARY KEY, BlackListName TEXT);
CREATE TABLE IF NOT EXISTS BlackList (BlackListNameIndex INTEGER, LicensePlate TEXT, remark TEXT, PRIMARY KEY (BlackListNameIndex, LicensePlate));
CREATE TABLE IF NOT EXISTS MetadataStatus (ChannelID TEXT PRIMARY KEY, Status INTEGER, Port INTEGER);
CREATE TABLE IF NOT EXISTS DeviceStatus (DeviceID TEXT PRIMARY KEY, AlarmStatus INTEGER, ANPRStatus INTEGER, FaceStatus INTEGER, SDKPort INTEGER);
-- The ten plate lists (ANPR_List1 .. ANPR_List10), named List1 .. List10 until renamed.
INSERT OR IGNORE INTO BlackListName VALUES (1, 'TGlzdDE='), (2, 'TGlzdDI='), (3, 'TGlzdDM='), (4, 'TGlzdDQ='), (5, 'TGlzdDU='),
  (6, 'TGlzdDY='), (7, 'TGlzdDc='), (8, 'TGlzdDg='), (9, 'TGlzdDk='), (10, 'TGlzdDEw');
