-- Test data for Back end's tests, loaded after Database/WebReport.sql
insert into designation_master (dsm_name) values ('Manager');
insert into designation_master (dsm_name) values ('Sales');
insert into web_report_user values (101, 'anand', 'pass1', 'Anand Kumar', 1, '1', 1);
insert into web_report_user values (102, 'bala', 'PRwl9hkLdACc5V5AJig5zw==', 'Bala Murugan', 1, '1', 2);
insert into web_report_user values (103, 'chitra', 'pass3', 'Chitra Devi', 0, '1', 2);
insert into company_master values (1, 'Acme Traders', 'BR', '1 Main Road', 'Anna Nagar', 'Chennai', '600040', '98400 00000', '044 2600000');
GO
create table sales (sale_id int primary key, region varchar(20), customer varchar(50), qty int, rate decimal(18,2), sale_date datetime);
GO
insert into sales values (1, 'North', 'Anbu', 2, 10, '2026-12-01');
insert into sales values (2, 'North', 'Babu', 8, 5, '2026-12-02');
insert into sales values (3, 'South', 'Chandru', 4, 2.5, '2026-12-03');
GO
create view vw_sales as select sale_id, region, customer, qty, rate, sale_date, '' as status from sales
GO
create function dbo.ufn_sales_by_region(@region varchar(20))
returns table
as
return (select region, customer, qty from sales where region = @region)
GO
create procedure usp_sales_for_user @userid int, @minqty int
as
begin
    select region, customer, qty from sales where qty >= @minqty and exists (select 1 from web_report_user where wru_code = @userid);
end
GO
insert into web_report_header (wrh_id, wrh_name, wrh_script, wrh_script_argument, wrh_sub_title, wrh_browser_tab_title, wrh_filter_new_tab)
    values (1, 'Sales by region', 'vw_sales', '', 'select wru_name from web_report_user where wru_code=$userid', 'select cmp_name from company_master where cmp_id=1', 1);
insert into web_report_header (wrh_id, wrh_name, wrh_script, wrh_script_argument, wrh_sub_title, wrh_browser_tab_title) values (2, 'Region sales', 'ufn_sales_by_region', '(''$region'')',
    'select count(*) from sales where region=''$region''', 'select count(*) from sales where region<>''$region''');
insert into web_report_header (wrh_id, wrh_name, wrh_script, wrh_script_argument) values (3, 'My sales', 'usp_sales_for_user', '$userid,4');
-- report 1: groups by region, totals, custom columns, a statement, a hidden column and a missing non-fixed column
insert into web_report_detail (wrd_id, wrd_wrh_id, wrd_caption, wrd_display_order, wrd_field_name, wrd_field_datatype, wrd_group_total, wrd_report_total, wrd_total_caption, wrd_is_custom_column, wrd_custom_column_process_type, wrd_visible, wrd_is_non_fixed_column)
    values (11, 1, 'Region', 1, 'region', 'string', 0, 0, 'Total', 0, null, 1, 0);
insert into web_report_detail (wrd_id, wrd_wrh_id, wrd_caption, wrd_display_order, wrd_field_name, wrd_field_datatype, wrd_group_total, wrd_report_total, wrd_total_caption, wrd_is_custom_column, wrd_custom_column_process_type, wrd_visible, wrd_is_non_fixed_column)
    values (12, 1, 'Customer', 2, 'customer', 'string', 0, 0, null, 0, null, 1, 0);
insert into web_report_detail (wrd_id, wrd_wrh_id, wrd_caption, wrd_display_order, wrd_field_name, wrd_field_datatype, wrd_group_total, wrd_report_total, wrd_total_caption, wrd_is_custom_column, wrd_custom_column_process_type, wrd_visible, wrd_is_non_fixed_column)
    values (13, 1, 'Qty', 3, 'qty', 'int', 1, 1, null, 0, null, 1, 0);
insert into web_report_detail (wrd_id, wrd_wrh_id, wrd_caption, wrd_display_order, wrd_field_name, wrd_field_datatype, wrd_group_total, wrd_report_total, wrd_total_caption, wrd_is_custom_column, wrd_custom_column_process_type, wrd_visible, wrd_is_non_fixed_column)
    values (14, 1, 'Rate', 4, 'rate', 'double', 0, 0, null, 0, null, 1, 0);
insert into web_report_detail (wrd_id, wrd_wrh_id, wrd_caption, wrd_display_order, wrd_field_name, wrd_field_datatype, wrd_group_total, wrd_report_total, wrd_total_caption, wrd_is_custom_column, wrd_custom_column_process_type, wrd_visible, wrd_is_non_fixed_column)
    values (15, 1, 'Amount', 5, 'CC15', 'double', 1, 1, null, 1, 'arithmetic', 1, 0);
insert into web_report_detail (wrd_id, wrd_wrh_id, wrd_caption, wrd_display_order, wrd_field_name, wrd_field_datatype, wrd_group_total, wrd_report_total, wrd_total_caption, wrd_is_custom_column, wrd_custom_column_process_type, wrd_visible, wrd_is_non_fixed_column)
    values (16, 1, 'Running Qty', 6, 'CC16', 'double', 0, 0, null, 1, 'VCFNR', 1, 0);
insert into web_report_detail (wrd_id, wrd_wrh_id, wrd_caption, wrd_display_order, wrd_field_name, wrd_field_datatype, wrd_group_total, wrd_report_total, wrd_total_caption, wrd_is_custom_column, wrd_custom_column_process_type, wrd_visible, wrd_is_non_fixed_column)
    values (17, 1, 'Label', 7, 'CC17', 'string', 0, 0, null, 1, 'merge', 1, 0);
insert into web_report_detail (wrd_id, wrd_wrh_id, wrd_caption, wrd_display_order, wrd_field_name, wrd_field_datatype, wrd_group_total, wrd_report_total, wrd_total_caption, wrd_is_custom_column, wrd_custom_column_process_type, wrd_visible, wrd_is_non_fixed_column)
    values (18, 1, 'Status', 8, 'status', 'string', 0, 0, null, 0, null, 1, 0);
insert into web_report_detail (wrd_id, wrd_wrh_id, wrd_caption, wrd_display_order, wrd_field_name, wrd_field_datatype, wrd_group_total, wrd_report_total, wrd_total_caption, wrd_is_custom_column, wrd_custom_column_process_type, wrd_visible, wrd_is_non_fixed_column)
    values (19, 1, 'Date', 9, 'sale_date', 'date', 0, 0, null, 0, null, 0, 0);
insert into web_report_detail (wrd_id, wrd_wrh_id, wrd_caption, wrd_display_order, wrd_field_name, wrd_field_datatype, wrd_group_total, wrd_report_total, wrd_total_caption, wrd_is_custom_column, wrd_custom_column_process_type, wrd_visible, wrd_is_non_fixed_column)
    values (20, 1, 'Discount', 10, 'discount', 'double', 0, 0, null, 0, null, 1, 1);
insert into web_report_custom_column values (1, 1, 15, '', 13);
insert into web_report_custom_column values (2, 1, 15, '*', 14);
insert into web_report_custom_column values (3, 1, 16, '+', 13);
insert into web_report_custom_column values (4, 1, 17, '', 11);
insert into web_report_custom_column values (5, 1, 17, '', 12);
insert into web_report_column_statement (wrcs_id, wrcs_wrh_id, wrcs_wrd_id, wrcs_statement, wrcs_statement_wrd_id, wrcs_conditional_symbol, wrcs_conditional_value, wrcs_result_value, wrcs_result_font_style, wrcs_result_fore_color, wrcs_result_blink, wrcs_result_tooltip)
    values (1, 1, 18, 'if', 13, '>', '5', 'Big', 'Bold', 'Red', 1, 'more than 5');
insert into web_report_column_statement (wrcs_id, wrcs_wrh_id, wrcs_wrd_id, wrcs_statement, wrcs_result_value, wrcs_result_fore_color)
    values (2, 1, 18, 'else', 'Small', 'Green');
insert into web_report_column_group (wrcg_wrh_id, wrcg_fields_name, wrcg_visible_fields_name, wrcg_group_total_in_group_row) values (1, 'region', 'region', 0);
insert into web_column_group_header values (1, 1, 1, 3, 'Sale', 'region,customer,qty');
insert into web_column_group_header values (2, 1, 2, 1, 'Offers', 'discount');
insert into web_link_report values (1, 1, 12, 'SalesDetail.aspx', '', '', '');
insert into web_link_report values (2, 1, 12, '', 'customer', '@customer', '');
insert into web_link_report values (3, 1, 12, '', 'from', '$fromdate', '');
insert into web_link_report values (4, 1, 12, '', 'company', '', 'select cmp_id from company_master where cmp_name=''@customer'' or cmp_id=1');
insert into web_report_open_from_menu values (1, 1, 'SalesReport.aspx', '', '', '', '');
insert into web_report_open_from_menu values (2, 1, '', 'userid', '$userid', '', '');
insert into web_report_open_from_menu values (3, 1, '', 'designation', '', 'select dsm_name from designation_master where dsm_id=$designationid', '');
insert into web_report_open_from_menu values (4, 2, 'RegionReport.aspx', '', '', '', '');
insert into web_report_open_from_menu values (5, 2, '', 'sales', '', 'select count(*) from sales where region=''$region''', '');
-- reports 2 and 3 show region, customer and qty; report 2 also a due date that the function lacks, with a report total,
-- report 3 a hidden bonus that the procedure lacks, hidden when empty
insert into web_report_detail (wrd_id, wrd_wrh_id, wrd_caption, wrd_display_order, wrd_field_name, wrd_field_datatype) values (31, 2, 'Region', 1, 'region', 'string');
insert into web_report_detail (wrd_id, wrd_wrh_id, wrd_caption, wrd_display_order, wrd_field_name, wrd_field_datatype) values (32, 2, 'Customer', 2, 'customer', 'string');
insert into web_report_detail (wrd_id, wrd_wrh_id, wrd_caption, wrd_display_order, wrd_field_name, wrd_field_datatype) values (33, 2, 'Qty', 3, 'qty', 'int');
insert into web_report_detail (wrd_id, wrd_wrh_id, wrd_caption, wrd_display_order, wrd_field_name, wrd_field_datatype, wrd_report_total) values (34, 2, 'Due', 4, 'due_date', 'date', 1);
insert into web_report_detail (wrd_id, wrd_wrh_id, wrd_caption, wrd_display_order, wrd_field_name, wrd_field_datatype) values (41, 3, 'Region', 1, 'region', 'string');
insert into web_report_detail (wrd_id, wrd_wrh_id, wrd_caption, wrd_display_order, wrd_field_name, wrd_field_datatype) values (42, 3, 'Customer', 2, 'customer', 'string');
insert into web_report_detail (wrd_id, wrd_wrh_id, wrd_caption, wrd_display_order, wrd_field_name, wrd_field_datatype) values (43, 3, 'Qty', 3, 'qty', 'int');
insert into web_report_detail (wrd_id, wrd_wrh_id, wrd_caption, wrd_display_order, wrd_field_name, wrd_field_datatype, wrd_visible, wrd_hide_empty_zero) values (44, 3, 'Bonus', 4, 'bonus', 'int', 0, 1);
GO
-- menus: Reports (Sales by region, a divider, My sales) for user 101; Settings (Menu Settings) for super admins
insert into web_report_menus (wrm_id, wrm_name, wrm_parent_id, wrm_order) values (1, 'Reports', 0, 1);
insert into web_report_menus (wrm_id, wrm_name, wrm_parent_id, wrm_screen_id, wrm_order, wrm_isdashboard, wrm_isdashboard_caption, wrm_dashboard_order) values (2, 'Sales by region', 1, 1, 1, 1, 'Sales', 1);
insert into web_report_menus (wrm_id, wrm_name, wrm_isdivider, wrm_parent_id, wrm_order) values (3, '-', 1, 1, 2);
insert into web_report_menus (wrm_id, wrm_name, wrm_parent_id, wrm_screen_id, wrm_order, wrm_isdashboard, wrm_isdashboard_caption, wrm_dashboard_order) values (4, 'My sales', 1, 3, 3, 1, 'Mine', 2);
insert into web_report_menus (wrm_id, wrm_name, wrm_parent_id, wrm_order, wrm_is_super_admin_only) values (5, 'Settings', 0, 2, 1);
insert into web_report_menus (wrm_id, wrm_name, wrm_parent_id, wrm_redirect_file_name, wrm_order, wrm_is_super_admin_only) values (6, 'Menu Settings', 5, 'MenuSettings.aspx', 1, 1);
insert into web_report_user_menu (wrum_user_id, wrum_menu_id, wrum_user_designation_id) values (101, 1, 1);
insert into web_report_user_menu (wrum_user_id, wrum_menu_id, wrum_user_designation_id) values (101, 2, 1);
insert into web_report_user_menu (wrum_user_id, wrum_menu_id, wrum_user_designation_id) values (101, 3, 1);
insert into web_report_user_menu (wrum_user_id, wrum_menu_id, wrum_user_designation_id) values (101, 4, 1);
-- while user 104 has menu 1, granting menu 1 to user 103 fails
create unique index ux_web_report_user_menu_103 on web_report_user_menu (wrum_menu_id) where wrum_user_id in (103, 104);
GO
-- report 1 grid styles and number formats
insert into web_report_grid_properties (wrgp_wrh_id, wrgp_type, wrgp_ref_id, wrgp_fore_color, wrgp_back_color, wrgp_font_bold) values (1, 'CH', 0, 'White', '#003366', 1);
insert into web_report_grid_properties (wrgp_wrh_id, wrgp_type, wrgp_ref_id, wrgp_back_color, wrgp_font_italic) values (1, 'CGH', 1, '#CCCCFF', 1);
insert into web_report_grid_properties (wrgp_wrh_id, wrgp_type, wrgp_ref_id, wrgp_fore_color, wrgp_font_italic) values (1, 'GRP', 0, 'Navy', 1);
insert into web_report_grid_properties (wrgp_wrh_id, wrgp_type, wrgp_ref_id, wrgp_back_color) values (1, 'GRPT', 0, '#EEEEEE');
insert into web_report_grid_properties (wrgp_wrh_id, wrgp_type, wrgp_ref_id, wrgp_back_color, wrgp_font_bold) values (1, 'RPT', 0, '#FFFFCC', 1);
insert into web_report_grid_properties (wrgp_wrh_id, wrgp_type, wrgp_ref_id, wrgp_fore_color, wrgp_tooltip) values (1, 'RW', 13, 'Blue', 'units');
update web_report_detail set wrd_use_roundoff = 1, wrd_roundoff_decimal = 1 where wrd_id = 14;
update web_report_detail set wrd_currency_symbol = 1, wrd_hide_decimal_value = 1 where wrd_id = 15;
GO
