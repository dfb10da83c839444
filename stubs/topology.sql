-- Sample topology for the stand-in topology table: three straight paths near 45N 9E, one row
-- per arc end (IsNA = 1 on the arc's start node A); lengths and cumulative lengths in meters.
CREATE TABLE IF NOT EXISTS PathArcNode (IdPath INTEGER, PathGuid TEXT, PathLength REAL, IdArc INTEGER,
    ArcOrder INTEGER, IsNA INTEGER, CoordX REAL, CoordY REAL, CumulativeLength REAL);
INSERT INTO PathArcNode VALUES
(1, '0b6f1c2e-4a51-4c1e-9d2a-1f3e5a7c9b01', 943.5, 101, 0, 1, 9.000, 45.000, 0.0),
(1, '0b6f1c2e-4a51-4c1e-9d2a-1f3e5a7c9b01', 943.5, 101, 0, 0, 9.004, 45.000, 314.5),
(1, '0b6f1c2e-4a51-4c1e-9d2a-1f3e5a7c9b01', 943.5, 102, 1, 1, 9.004, 45.000, 314.5),
(1, '0b6f1c2e-4a51-4c1e-9d2a-1f3e5a7c9b01', 943.5, 102, 1, 0, 9.008, 45.000, 629.0),
(1, '0b6f1c2e-4a51-4c1e-9d2a-1f3e5a7c9b01', 943.5, 103, 2, 1, 9.008, 45.000, 629.0),
(1, '0b6f1c2e-4a51-4c1e-9d2a-1f3e5a7c9b01', 943.5, 103, 2, 0, 9.012, 45.000, 943.5),
(2, '5d2e8f40-7b13-4e6a-a0c4-2b8d6f1e3c02', 889.6, 201, 0, 1, 9.020, 45.000, 0.0),
(2, '5d2e8f40-7b13-4e6a-a0c4-2b8d6f1e3c02', 889.6, 201, 0, 0, 9.020, 45.002, 222.4),
(2, '5d2e8f40-7b13-4e6a-a0c4-2b8d6f1e3c02', 889.6, 202, 1, 1, 9.020, 45.002, 222.4),
(2, '5d2e8f40-7b13-4e6a-a0c4-2b8d6f1e3c02', 889.6, 202, 1, 0, 9.020, 45.004, 444.8),
(2, '5d2e8f40-7b13-4e6a-a0c4-2b8d6f1e3c02', 889.6, 203, 2, 1, 9.020, 45.004, 444.8),
(2, '5d2e8f40-7b13-4e6a-a0c4-2b8d6f1e3c02', 889.6, 203, 2, 0, 9.020, 45.006, 667.2),
(2, '5d2e8f40-7b13-4e6a-a0c4-2b8d6f1e3c02', 889.6, 204, 3, 1, 9.020, 45.006, 667.2),
(2, '5d2e8f40-7b13-4e6a-a0c4-2b8d6f1e3c02', 889.6, 204, 3, 0, 9.020, 45.008, 889.6),
(3, '9a4c3b7d-1e25-4f8b-b6d3-4c0a2e9f5d03', 471.7, 301, 0, 1, 9.000, 45.010, 0.0),
(3, '9a4c3b7d-1e25-4f8b-b6d3-4c0a2e9f5d03', 471.7, 301, 0, 0, 9.003, 45.010, 235.8),
(3, '9a4c3b7d-1e25-4f8b-b6d3-4c0a2e9f5d03', 471.7, 302, 1, 1, 9.003, 45.010, 235.8),
(3, '9a4c3b7d-1e25-4f8b-b6d3-4c0a2e9f5d03', 471.7, 302, 1, 0, 9.006, 45.010, 471.7);
