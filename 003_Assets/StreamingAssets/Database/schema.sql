-- Tables of the game's two databases. Rebuild both files from this folder:
-- rm -f *.db && python3 -c "import sqlite3; sqlite3.connect('GameConfig.db').executescript(open('schema.sql').read())"
-- Tables for GameConfig.db go under main, tables for EndlessWinter.db under pi.
ATTACH DATABASE 'EndlessWinter.db' AS pi;

-- GameConfig.changeLogList reads by position: version code, date (written "s"), info.
CREATE TABLE main.ChangeLogList (versionCode TEXT, time DATETIME, info TEXT);
INSERT INTO main.ChangeLogList VALUES ('0.1.0', '2017-09-01T10:00:00', '首个测试版本');
INSERT INTO main.ChangeLogList VALUES ('0.2.0', '2017-11-01T10:00:00', '加入收藏品与设置');

-- PlayerInfo.ToStringArray order; LoadPlayerInfo adds the row on first use.
CREATE TABLE pi.PlayerInfo (id INTEGER, name TEXT, designation TEXT, headportrait TEXT, level INTEGER);
