-- The census database (PostgreSQL 15 + PostGIS), as DAL_CensusData reads it.
-- Shapes are in SRID 4326: X is the longitude, Y the latitude.
CREATE EXTENSION IF NOT EXISTS postgis;

CREATE TABLE layer (
    layer_id int PRIMARY KEY,
    name text NOT NULL,
    display_dictionary_id int              -- the entry whose values name the layer's regions; null: none
);

CREATE TABLE data_dictionary_part (
    part_id int PRIMARY KEY,
    name text NOT NULL
);

CREATE TABLE data_dictionary (
    dictionary_id int PRIMARY KEY,
    layer_id int NOT NULL REFERENCES layer,
    part_id int NOT NULL REFERENCES data_dictionary_part,
    name text NOT NULL,
    denominator_id int REFERENCES data_dictionary
);

CREATE TABLE region (
    layer_id int NOT NULL REFERENCES layer,
    region_id int NOT NULL,
    center_lat double precision NOT NULL,
    center_lng double precision NOT NULL,
    shape geometry(Geometry, 4326) NOT NULL,
    PRIMARY KEY (layer_id, region_id)
);
CREATE INDEX region_shape ON region USING gist (shape);

CREATE TABLE region_data (
    layer_id int NOT NULL,
    region_id int NOT NULL,
    dictionary_id int NOT NULL REFERENCES data_dictionary,
    data_value text NOT NULL,               -- numbers and names alike
    PRIMARY KEY (layer_id, region_id, dictionary_id),
    FOREIGN KEY (layer_id, region_id) REFERENCES region
);

CREATE TABLE district_plan_type (
    plan_type_id int PRIMARY KEY,
    name text NOT NULL
);

CREATE TABLE acs_report_definition (
    table_id text NOT NULL,
    dictionary_id int NOT NULL REFERENCES data_dictionary,
    line_order int NOT NULL,
    label text NOT NULL,
    PRIMARY KEY (table_id, dictionary_id)
);
