-- The camera catalogue and the versions that DBAccess reads.
CREATE TABLE cameras (
    maker varchar(100) PRIMARY KEY,
    category integer NOT NULL,
    -- category 1: the image address as it is; any other: "before,after" around the camera number
    urlpattern varchar(255) NOT NULL,
    pansupport boolean NOT NULL,
    -- ends where the query starts: the pan commands are appended to it
    panpattern varchar(255)
);

CREATE TABLE versions (
    id varchar(20) PRIMARY KEY,
    version integer NOT NULL
);

INSERT INTO cameras VALUES
    ('Panasonic', 1, 'nphMotionJpeg?Resolution=320x240&Quality=Standard', false, NULL),
    ('Axis', 2, 'axis-cgi/mjpg/video.cgi?camera=,&resolution=320x240', true, 'axis-cgi/com/ptz.cgi?');

INSERT INTO versions VALUES ('soft', 1), ('plugin', 1), ('server', 1);
