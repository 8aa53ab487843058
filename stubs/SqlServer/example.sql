-- Rows for the example host (example/run.sh): the example style's es_photojob_getstyle row.
insert into photojobstyle (style8, styleid) values ('EXAMPLE0', 'EXAMPLE0001');
