-- The built-in timetable of the demo box Lodelo, made into an SQLite file at build (sqlite3).
-- Column types are those the Jet stand-in reads them as: INTEGER (GetInt32), SMALLINT (GetInt16),
-- DOUBLE (GetDouble), BOOLEAN (GetBoolean, and the day columns of WHERE <Day> = TRUE), DATETIME
-- (GetDateTime, only the time of day counts) and TEXT (GetString).

CREATE TABLE TrainTypes (
  ID INTEGER PRIMARY KEY,
  TrainTypeDescription TEXT NOT NULL,
  TrainTypeMaxDeceleration DOUBLE NOT NULL,
  TrainTypeNormalDeceleration DOUBLE NOT NULL,
  TrainTypeMaxAcceleration DOUBLE NOT NULL,
  TrainTypeAccelerationCorner DOUBLE NOT NULL,
  TrainTypeNeedsCatenary BOOLEAN NOT NULL,
  TrainHasFrontPantoOnly BOOLEAN NOT NULL,
  TrainIsPassengerTrain BOOLEAN NOT NULL,
  TrainTimeReleaseBrakes INTEGER NOT NULL,
  TrainTimeReleaseEmergencyBrake INTEGER NOT NULL,
  TrainIsHeavyFreight BOOLEAN NOT NULL);

INSERT INTO TrainTypes VALUES
  (1, 'Diesel railcar', 1.2, 0.7, 0.9, 0.5, FALSE, FALSE, TRUE, 20, 60, FALSE),
  (2, 'Electric multiple unit', 1.2, 0.8, 1.0, 0.6, TRUE, FALSE, TRUE, 15, 60, FALSE);

CREATE TABLE TimeTable (
  ID INTEGER PRIMARY KEY,
  Train_ID TEXT NOT NULL,
  Train_Type TEXT NOT NULL,
  Origin TEXT,
  Destination TEXT,
  End_NX TEXT NOT NULL,
  EntryPoint TEXT NOT NULL,
  EntryPoint_time DATETIME NOT NULL,
  Start_NX TEXT NOT NULL,
  Speed SMALLINT,
  CoupleWith TEXT,
  CoupleNewID TEXT,
  CoupleNewDirection TEXT,
  ReversalTrack TEXT,
  Lengte INTEGER NOT NULL,
  EngineeringTrain BOOLEAN,
  IsFACTrain BOOLEAN NOT NULL,
  ExitPoint TEXT,
  TrainPhysicsModelID INTEGER NOT NULL,
  PeriodStart DATETIME,
  PeriodEnd DATETIME,
  TimeTableStops TEXT,
  Monday BOOLEAN, Tuesday BOOLEAN, Wednesday BOOLEAN, Thursday BOOLEAN, Friday BOOLEAN,
  Saturday BOOLEAN, Sunday BOOLEAN);

-- Every day, a train each way every half hour round the clock: eastbound from Haverdam entering
-- at hh:05 and hh:35 and stopping at platform 1, westbound from Oostveen entering at hh:08 and
-- hh:38 and stopping at platform 2; each due at Lodelo 5 minutes after entering and leaving 2
-- minutes later. Diesel railcars and electric units take turns.
INSERT INTO TimeTable (Train_ID, Train_Type, Origin, Destination, End_NX, EntryPoint, EntryPoint_time,
  Start_NX, Speed, Lengte, EngineeringTrain, IsFACTrain, ExitPoint, TrainPhysicsModelID, TimeTableStops,
  Monday, Tuesday, Wednesday, Thursday, Friday, Saturday, Sunday)
WITH RECURSIVE
  slot(n) AS (SELECT 0 UNION ALL SELECT n + 1 FROM slot WHERE n < 47),
  line(way, origin, destination, entry, minute, platform) AS (VALUES
    (1, 'Haverdam', 'Oostveen', 'SPAWN_HAVERDAM_0', 5, 1),
    (2, 'Oostveen', 'Haverdam', 'SPAWN_OOSTVEEN_0', 8, 2)),
  train(n, way, origin, destination, entry, platform, t) AS (
    SELECT n, way, origin, destination, entry, platform, time('00:00', '+' || (30 * n + minute) || ' minutes')
    FROM slot, line)
SELECT 3000 + 2 * n + way, CASE n % 2 WHEN 0 THEN 'ST' ELSE 'SPR' END, origin, destination, destination,
  entry, '1899-12-30 ' || t, origin, 100, CASE n % 2 WHEN 0 THEN 60 ELSE 80 END, FALSE, FALSE,
  destination, 1 + n % 2,
  'Lodelo,' || platform || ',' || strftime('%H:%M', t, '+5 minutes') || ',' || strftime('%H:%M', t, '+7 minutes'),
  TRUE, TRUE, TRUE, TRUE, TRUE, TRUE, TRUE
FROM train ORDER BY t;
