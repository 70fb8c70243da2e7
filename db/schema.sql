-- The database objects that the SQL of DAL.DBManager names.

CREATE TABLE Parameter
(
    usern NVARCHAR(200),
    pwd NVARCHAR(200)
);
GO

CREATE TABLE UserOPTrack
(
    COMPANYID INT,
    UserId INT,
    LogName NVARCHAR(200),
    Mod NVARCHAR(200),
    Obj NVARCHAR(200),
    Operation NVARCHAR(200),
    Descr NVARCHAR(4000)
);
GO

CREATE PROCEDURE RTO_UserOPTrack_Epsilon
    @COMPANYID INT,
    @UserId INT,
    @LogName NVARCHAR(200),
    @Mod NVARCHAR(200),
    @Obj NVARCHAR(200),
    @Operation NVARCHAR(200),
    @Descr NVARCHAR(4000),
    @ReturnValue INT OUTPUT
AS
    INSERT INTO UserOPTrack (COMPANYID, UserId, LogName, Mod, Obj, Operation, Descr)
    VALUES (@COMPANYID, @UserId, @LogName, @Mod, @Obj, @Operation, @Descr);
    SET @ReturnValue = @@ROWCOUNT;
GO
