-- Page access: which signed-in user may open which page.
-- Read by DBEngine.Call_CheckPageaccessebility and GenericMethod.PageInitializer (App_Code):
--   a user (Session "userid" = tbl_master_user.user_id) may open a page when tbl_trans_access has a row
--   for that user and the menu row whose mnu_menulink is the page's path below the site root,
--   compared in lower case, e.g. 'management/calendar.aspx', 'reports/positionfilexts.aspx'.

create table tbl_trans_menu
(
    mnu_id       int primary key,
    mnu_menulink varchar(200) not null unique
);

create table tbl_trans_access
(
    acc_id     serial primary key,
    acc_userid int not null,
    acc_menuid int not null references tbl_trans_menu (mnu_id),
    unique (acc_userid, acc_menuid)
);
