-- The small sample data set of the example and the tests.
-- Layer 1: two 2 by 2 degree squares side by side; it has no display dictionary.
-- Layer 2: a 3 by 3 grid of half-degree squares inside layer 1's region 1, named through entry 7.
-- Grid IDs run west to east, then south to north: 1 is the south-west square, 5 the centre one.
INSERT INTO layer VALUES (1, 'Counties', NULL), (2, 'Blocks', 7);

INSERT INTO data_dictionary_part VALUES (1, 'Population'), (2, 'Households and workers');

INSERT INTO data_dictionary VALUES
    (1, 1, 1, 'Total population', NULL), (2, 1, 1, 'Voting age population', 1), (3, 1, 2, 'Households', NULL),
    (4, 2, 1, 'Total population', NULL), (5, 2, 1, 'Voting age population', 4), (6, 2, 2, 'Households', NULL),
    (7, 2, 1, 'Name', NULL), (8, 2, 2, 'Workers', NULL), (9, 2, 2, 'Workers taking public transit', NULL);

INSERT INTO region
SELECT 1, i, 31, -101 + 2 * i, ST_MakeEnvelope(-102 + 2 * i, 30, -100 + 2 * i, 32, 4326)
FROM generate_series(1, 2) AS i;

INSERT INTO region
SELECT 2, 3 * r + c + 1, 30.5 + 0.5 * r, -99.5 + 0.5 * c,
       ST_MakeEnvelope(-99.75 + 0.5 * c, 30.25 + 0.5 * r, -99.25 + 0.5 * c, 30.75 + 0.5 * r, 4326)
FROM generate_series(0, 2) AS r, generate_series(0, 2) AS c;

-- Grid square i: population 100 i, voting age 70 i, households 40 i, workers 50 i, transit 5 i.
INSERT INTO region_data
SELECT 2, i, d.id, (d.per_square * i)::text
FROM generate_series(1, 9) AS i, (VALUES (4, 100), (5, 70), (6, 40), (8, 50), (9, 5)) AS d(id, per_square);
INSERT INTO region_data SELECT 2, i, 7, 'Block ' || i FROM generate_series(1, 9) AS i;
INSERT INTO region_data VALUES
    (1, 1, 1, '4500'), (1, 1, 2, '3150'), (1, 1, 3, '1800'),
    (1, 2, 1, '1000'), (1, 2, 2, '700'), (1, 2, 3, '400');

INSERT INTO district_plan_type VALUES (1, 'Congressional'), (2, 'State Senate');

INSERT INTO acs_report_definition VALUES
    ('B08301', 8, 1, 'Workers 16 years and over'), ('B08301', 9, 2, 'Public transportation');
