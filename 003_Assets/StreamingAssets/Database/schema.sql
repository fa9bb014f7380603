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

-- ComponentPicker reads by position: name, description, prefab name under Resources
-- Prefabs/Components (or .../Adornments), drawing order, adornment flag. StartPoint comes first.
CREATE TABLE main.ComponentInfoList (nameKey TEXT, descKey TEXT, prefabName TEXT, zOrder INTEGER, isAdornment BOOLEAN);
INSERT INTO main.ComponentInfoList VALUES ('起点', '玩家出生的位置', 'StartPoint', 0, 0);
INSERT INTO main.ComponentInfoList VALUES ('终点', '到达即完成地图', 'EndPoint', 0, 0);
INSERT INTO main.ComponentInfoList VALUES ('检查点', '经过后在此复活', 'CheckPoint', 0, 0);
INSERT INTO main.ComponentInfoList VALUES ('存档点', '剧情模式的存档与复活点', 'SavePoint', 0, 0);
INSERT INTO main.ComponentInfoList VALUES ('加速区', '进入后加速', 'AccelerateZone', 0, 0);
INSERT INTO main.ComponentInfoList VALUES ('新加速区', '进入后获得加速效果', 'AccelerateZoneNew', 0, 0);
INSERT INTO main.ComponentInfoList VALUES ('减速区', '进入后减速', 'DecelerationZone', 0, 0);
INSERT INTO main.ComponentInfoList VALUES ('强制冲刺区', '进入后强制冲刺', 'ForceRushZone', 0, 0);
INSERT INTO main.ComponentInfoList VALUES ('强制跳跃区', '进入后强制跳跃', 'ForceJumpZone', 0, 0);
INSERT INTO main.ComponentInfoList VALUES ('自爆机兽', '靠近后自爆', 'BoomRobot', 1, 0);
INSERT INTO main.ComponentInfoList VALUES ('追逐机兽', '发现玩家后追逐', 'ChaseRobot', 1, 0);
INSERT INTO main.ComponentInfoList VALUES ('大炮机兽', '向前方开炮', 'CannonRobot', 1, 0);
INSERT INTO main.ComponentInfoList VALUES ('栅栏机兽', '来回移动的栅栏', 'FenceRobot', 1, 0);
INSERT INTO main.ComponentInfoList VALUES ('巡逻机兽', '沿路径巡逻', 'PatrolRobot', 1, 0);
INSERT INTO main.ComponentInfoList VALUES ('冲撞机兽', '沿直线冲撞', 'RushRobot', 1, 0);
INSERT INTO main.ComponentInfoList VALUES ('乱走机兽', '随机移动', 'RandomMoveRobot', 1, 0);
INSERT INTO main.ComponentInfoList VALUES ('旋转激光机兽', '旋转发射激光', 'RotateLaserRobot', 1, 0);
INSERT INTO main.ComponentInfoList VALUES ('八爪机兽', '伸出触手攻击', 'OctopusRobot', 1, 0);
INSERT INTO main.ComponentInfoList VALUES ('激光炮塔', '定时发射激光', 'NewLaserTurret', 1, 0);
INSERT INTO main.ComponentInfoList VALUES ('陷阱', '触碰即死', 'Trap', 1, 0);
INSERT INTO main.ComponentInfoList VALUES ('巡逻陷阱', '沿路径移动的陷阱', 'PatrolTrap', 1, 0);
INSERT INTO main.ComponentInfoList VALUES ('触发区', '进入后开关目标组件', 'TriggerZone', 0, 0);
INSERT INTO main.ComponentInfoList VALUES ('触发墙', '开关控制的墙', 'TriggerWall', 1, 0);
INSERT INTO main.ComponentInfoList VALUES ('传送门', '传送到出口', 'TransferGate', 0, 0);
INSERT INTO main.ComponentInfoList VALUES ('移动平台', '沿路径移动的平台', 'MobileFloor', 0, 0);
INSERT INTO main.ComponentInfoList VALUES ('移动平台EX', '可搭载组件的移动平台', 'MobileFloorEx', 0, 0);
INSERT INTO main.ComponentInfoList VALUES ('旋转开关', '转动后触发', 'RoteTrigger', 0, 0);
INSERT INTO main.ComponentInfoList VALUES ('路牌', '指示方向', 'RoadSign', 0, 0);
INSERT INTO main.ComponentInfoList VALUES ('事件触发器', '触发剧情动作组', 'EventTrigger', 0, 0);
INSERT INTO main.ComponentInfoList VALUES ('组件区域', '视野内运行区域中的组件', 'ComponentArea', 0, 0);
INSERT INTO main.ComponentInfoList VALUES ('组件管理器', '开关控制区域中的组件', 'ComponentManager', 0, 0);
INSERT INTO main.ComponentInfoList VALUES ('分数道具', '拾取得分', 'ScoreProp', 0, 0);
INSERT INTO main.ComponentInfoList VALUES ('生命道具', '拾取加一条命', 'SelfLifeProp', 0, 0);
INSERT INTO main.ComponentInfoList VALUES ('收藏品', '找到后加入收藏', 'Collections', 0, 0);
INSERT INTO main.ComponentInfoList VALUES ('中控核心', 'BOSS的中控核心', 'Boss_CCU', 1, 0);
INSERT INTO main.ComponentInfoList VALUES ('BOSS机兽', 'BOSS召出的机兽', 'BossRobot', 1, 0);
INSERT INTO main.ComponentInfoList VALUES ('BOSS控制单元', 'BOSS的控制单元', 'Boss_BCU', 1, 0);
INSERT INTO main.ComponentInfoList VALUES ('机兽工厂', '投放机兽', 'Boss_RobotFactory', 1, 0);
INSERT INTO main.ComponentInfoList VALUES ('枯树', '装饰', 'DeadTree', 2, 1);
INSERT INTO main.ComponentInfoList VALUES ('废墟', '装饰', 'RuinedBuildings', 2, 1);
INSERT INTO main.ComponentInfoList VALUES ('废墟EX', '装饰', 'RuinedBuildingsEx', 2, 1);
INSERT INTO main.ComponentInfoList VALUES ('废墟滑块', '装饰', 'RuinSlider', 2, 1);
INSERT INTO main.ComponentInfoList VALUES ('零件', '装饰', 'SmallParts', 2, 1);
