-- Back end: the web report database (SQL Server). Run with sqlcmd or any T-SQL client; GO separates batches.

create table designation_master (
    dsm_id int identity(1,1) primary key,
    dsm_name varchar(100) not null
);
GO
create table web_report_user (
    wru_code int primary key,
    wru_username varchar(100) not null,
    wru_password varchar(200) not null,
    wru_name varchar(200) not null,
    wru_active bit not null default 1,
    wru_companys varchar(200) not null default '0',
    wru_dsm_id int not null
);
GO
create table company_master (
    cmp_id int primary key,
    cmp_name varchar(200),
    cmp_type varchar(10),
    cmp_street varchar(200),
    cmp_place varchar(100),
    cmp_city varchar(100),
    cmp_pincode varchar(20),
    cmp_mobileno varchar(50),
    cmp_OfficePhone1 varchar(50)
);
GO
create table web_screen_caption (
    wsc_id int primary key,
    wsc_caption nvarchar(200) not null
);
GO
create table web_report_header (
    wrh_id int primary key,
    wrh_name nvarchar(200) not null,
    wrh_script varchar(128) not null,
    wrh_script_argument varchar(500),
    wrh_datarow_primary_field_name varchar(128),
    wrh_header_cell_setting varchar(500),
    wrh_sub_title varchar(1000),
    wrh_browser_tab_title varchar(1000),
    wrh_filter_new_tab bit not null default 0,
    wrh_active bit not null default 1
);
GO
create table web_report_detail (
    wrd_id int primary key,
    wrd_wrh_id int not null,
    wrd_caption nvarchar(200) not null,
    wrd_display_order int not null default 0,
    wrd_field_name varchar(128) not null,
    wrd_field_datatype varchar(20) not null default 'string',
    wrd_currency_symbol bit not null default 0,
    wrd_use_roundoff bit not null default 0,
    wrd_roundoff_decimal int not null default 0,
    wrd_group_total bit not null default 0,
    wrd_report_total bit not null default 0,
    wrd_total_sql_script varchar(1000),
    wrd_total_caption nvarchar(200),
    wrd_hide_empty_zero bit not null default 0,
    wrd_is_custom_column bit not null default 0,
    wrd_custom_column_process_type varchar(20),
    wrd_user_access_denied bit not null default 0,
    wrd_sort_order int not null default 0,
    wrd_visible bit not null default 1,
    wrd_column_width int not null default 100,
    wrd_hide_decimal_value bit not null default 0,
    wrd_zero_value_replace_empty bit not null default 0,
    wrd_is_allow_search bit not null default 0,
    wrd_is_non_fixed_column bit not null default 0
);
GO
create table web_link_report (
    wlr_id int primary key,
    wlr_wrh_id int not null,
    wlr_wrd_id int not null,
    wlr_redirect_file_name varchar(500),
    wlr_argument_name varchar(100),
    wlr_argument_value varchar(200),
    wlr_sql_script varchar(1000)
);
GO
create table web_report_open_from_menu (
    wrofm_id int primary key,
    wrofm_wrh_id int not null,
    wrofm_redirect_file_name varchar(500),
    wrofm_argument_name varchar(100),
    wrofm_argument_value varchar(200),
    wrofm_sql_script varchar(1000),
    wrofm_filter_variable varchar(200)
);
GO
create table web_report_menus (
    wrm_id int primary key,
    wrm_name nvarchar(200) not null,
    wrm_isdivider bit not null default 0,
    wrm_parent_id int not null default 0,
    wrm_screen_id int not null default 0,
    wrm_redirect_file_name varchar(500),
    wrm_order int not null default 0,
    wrm_visible bit not null default 1,
    wrm_isdashboard bit not null default 0,
    wrm_isdashboard_caption nvarchar(200),
    wrm_is_super_admin_only bit not null default 0,
    wrm_dashboard_order int not null default 0
);
GO
create table web_report_user_menu (
    wrum_id int identity(1,1) primary key,
    wrum_user_id bigint not null,
    wrum_menu_id int not null,
    wrum_user_designation_id int not null default 0,
    wrum_super_admin bit not null default 0,
    wrum_createddate datetime
);
GO
create table web_report_column_group (
    wrcg_id int identity(1,1) primary key,
    wrcg_wrh_id int not null,
    wrcg_fields_name varchar(500) not null,
    wrcg_visible_fields_name varchar(500) not null,
    wrcg_visible_column_caption nvarchar(500),
    wrcg_group_total_in_group_row bit not null default 0,
    wrcg_visible bit not null default 1
);
GO
create table web_page_argument_variable_list (
    wpavl_id int primary key,
    wpavl_code_variable_name varchar(100) not null,
    wpavl_url_argument_name varchar(100) not null,
    wpavl_data_type varchar(20)
);
GO
create table web_column_group_header (
    wcgh_id int primary key,
    wcgh_wrh_id int not null,
    wcgh_order int not null default 0,
    wcgh_column_span_count int not null default 1,
    wcgh_caption nvarchar(200),
    wcgh_wrd_field_name_collections varchar(1000)
);
GO
create table web_report_custom_column (
    wrcc_id int primary key,
    wrcc_wrh_id int not null,
    wrcc_wrd_cc_id int not null,
    wrcc_arithmetic_symbol varchar(5),
    wrcc_wrd_id int not null
);
GO
create table web_report_column_statement (
    wrcs_id int primary key,
    wrcs_wrh_id int not null,
    wrcs_wrd_id int not null,
    wrcs_statement varchar(10) not null,
    wrcs_statement_wrd_id int not null default 0,
    wrcs_conditional_symbol varchar(5),
    wrcs_conditional_value varchar(200),
    wrcs_conditional_wrd_id int not null default 0,
    wrcs_result_value nvarchar(200),
    wrcs_result_wrd_id int not null default 0,
    wrcs_result_font_style varchar(50),
    wrcs_result_fore_color varchar(20),
    wrcs_result_back_color varchar(20),
    wrcs_result_blink bit not null default 0,
    wrcs_result_tooltip nvarchar(200)
);
GO
-- grid styles: type CH column header, CGH column group header, GRP group row, GRPT group total row,
-- RPT report total row, RW data row; ref id = wrd_id (wcgh_id for CGH), 0 for every one
create table web_report_grid_properties (
    wrgp_id int identity(1,1) primary key,
    wrgp_wrh_id int not null,
    wrgp_type varchar(4) not null,
    wrgp_ref_id int not null default 0,
    wrgp_fore_color varchar(20) not null default '',
    wrgp_back_color varchar(20) not null default '',
    wrgp_font_bold bit not null default 0,
    wrgp_font_italic bit not null default 0,
    wrgp_font_strikeout bit not null default 0,
    wrgp_blink bit not null default 0,
    wrgp_tooltip nvarchar(200) not null default ''
);
GO
create function dbo.ufn_webrpt_grid_properties(@reportid int)
returns table
as
return (select wrgp_id, wrgp_wrh_id, wrgp_type, wrgp_ref_id, wrgp_fore_color, wrgp_back_color, wrgp_font_bold,
        wrgp_font_italic, wrgp_font_strikeout, wrgp_blink, wrgp_tooltip
        from web_report_grid_properties where wrgp_wrh_id = @reportid)
GO
create function dbo.ufn_datetype_DMW()
returns table
as
return (select 'TM' as shortname, datefromparts(year(getdate()), month(getdate()), 1) as fromdate, eomonth(getdate()) as todate)
GO
create function dbo.ufn_web_report_user()
returns table
as
return (select wru.wru_username as username, wru.wru_active as active, wru.wru_password as password, wru.wru_code as code,
        wru.wru_companys as companys, wru.wru_dsm_id as designationid, wru.wru_name as name, dsm.dsm_name as designation
        from web_report_user as wru inner join designation_master as dsm on dsm.dsm_id = wru.wru_dsm_id)
GO
create procedure usp_web_user_designation
as
begin
    select dsm_id, dsm_name from designation_master order by dsm_name;
end
GO
create procedure usp_web_designation_master
as
begin
    select dsm_id as DSM_ID, dsm_name as DSM_Name from designation_master order by dsm_name;
end
GO
-- captions of the login page (Login.aspx: heading, password, designation list)
insert into web_screen_caption (wsc_id, wsc_caption) values (1, 'Web Report');
insert into web_screen_caption (wsc_id, wsc_caption) values (2, 'Password');
insert into web_screen_caption (wsc_id, wsc_caption) values (3, 'Login by');
GO
