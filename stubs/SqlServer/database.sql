-- Tables and procedures of the SQL Server stand-in (SQLite underneath): the e-shop's
-- EShopConnection and loadConnection databases in one, and for each procedure the plainest thing
-- that DownLoadPhoto's callers need. A procedure runs with its arguments bound in order; missing
-- trailing arguments are NULL.

create table photosource (simage text primary key, sistyl text, siview text, imname text, imphot blob, modifydate datetime);
create table savelog (a text, b text);
create table xxwatermark (site text, styleid text, split text, watermark integer, presale integer);
create table photojobstyle (style8 text, styleid text);
create table stylewatermark (styleid text, mode integer);
create table watermarkfile (styleid text, size text, site text, picpath text, useLogo text);
create table esmesk (esskun text, esosku text, esstat integer);
create table photo (sistyl text, sicolr text, siview text, modifydate datetime);
create table uploadtomall (channel integer, path text, url text, action text);
create table photomove (styleid text, colour text, frompath text, topath text);
create table poster (styleid text, path text);
go

create procedure Pross_GetPhotoSourceID as
select simage, sistyl from photosource
go

create procedure Pross_GetPhotoSourceImg @id as
select imphot, imname from photosource where simage = @id
go

create procedure Pross_GetPhotoSource as
select simage, sistyl, siview, modifydate from photosource
go

create procedure photoSaveLog @a, @b as
insert into savelog (a, b) values (@a, @b)
go

create procedure UM_Check_XXWaterMark @site, @style, @split as
select coalesce((select max(watermark) from xxwatermark where site = @site and styleid = @style and coalesce(split, '') = coalesce(@split, '')), 0);
select coalesce((select max(presale) from xxwatermark where site = @site and styleid = @style and coalesce(split, '') = coalesce(@split, '')), 0)
go

create procedure es_photojob_getstyle @style8, @flag as
select styleid from photojobstyle where style8 = @style8
go

create procedure UMProduct_GetStyleWaterMark @style as
select coalesce((select mode from stylewatermark where styleid = @style), 0)
go

create procedure UMProduct_GetStyleWaterMarkFileII @style, @size, @site as
select picpath, useLogo from watermarkfile where styleid = @style and size = @size and site = @site
go

create procedure ProcessPhoto_GetStyle @filter as
select distinct sistyl as styleid from photo
go

create procedure ProcessPhoto_SearchStyle @style as
select sistyl, sicolr, siview from photo where sistyl = @style
go

create procedure ProcessPhoto_delStyle @sistyl, @sicolr, @siview as
delete from photo where sistyl = @sistyl and sicolr = @sicolr and siview = @siview
go

create procedure Processphoto_UploadToMall @channel, @path, @url as
insert into uploadtomall (channel, path, url, action) values (@channel, @path, @url, 'upload')
go

create procedure Processphoto_UploadToMall_delete @channel, @path, @url as
insert into uploadtomall (channel, path, url, action) values (@channel, @path, @url, 'delete')
go

create procedure prossphoto_log @style, @colour, @from, @to as
insert into photomove (styleid, colour, frompath, topath) values (@style, @colour, @from, @to)
go

create procedure fn_delposter @style as
delete from poster where styleid = @style
go
