-- SQL Server store of the Hackathon model: the Points table and the FindPointAroundMe procedure.
CREATE TABLE dbo.Points (
    Id int IDENTITY(1, 1) NOT NULL PRIMARY KEY,
    Name nvarchar(100) NOT NULL,
    Latitude float NOT NULL,
    Longitude float NOT NULL
);
GO

-- The points within @distance km of (@lat, @long), by great-circle distance.
CREATE PROCEDURE dbo.FindPointAroundMe
    @lat float,
    @long float,
    @distance int
AS
    SELECT Id, Name, Latitude, Longitude
    FROM dbo.Points
    WHERE 6371 * 2 * ASIN(SQRT(POWER(SIN(RADIANS(Latitude - @lat) / 2), 2)
        + COS(RADIANS(@lat)) * COS(RADIANS(Latitude)) * POWER(SIN(RADIANS(Longitude - @long) / 2), 2))) <= @distance;
GO
