-- NSDL beneficiary accounts: the joint holders shown by management/frmNsdlClients_JointHolders.aspx.
create table Master_NsdlClients (
    NsdlClients_BenAccountID varchar(16) primary key,
    NsdlClients_BenSecondHolderName varchar(100),
    NsdlClients_SecondHolderFatherHusbandName varchar(100),
    NsdlClients_SecondHolderPAN varchar(10),
    NsdlClients_SecondHolderMapin varchar(20),
    NsdlClients_SecondHolderEmail varchar(100),
    NsdlClients_SecondHolderMobile varchar(20),
    NsdlClients_SecondHolderSMSFlag varchar(1),
    NsdlClients_BenThirdHolderName varchar(100),
    NsdlClients_ThirdHolderFatherHusbandName varchar(100),
    NsdlClients_ThirdHolderPAN varchar(10),
    NsdlClients_ThirdHolderMapin varchar(20),
    NsdlClients_ThirdHolderEmail varchar(100),
    NsdlClients_ThirdHolderMobile varchar(20),
    NsdlClients_ThirdHolderSMSFlag varchar(1)
);

create function "sp_ShowNsdlClients_JointHolders"(ben_acc_id varchar)
returns table (
    "NsdlClients_BenSecondHolderName" varchar, "NsdlClients_SecondHolderFatherHusbandName" varchar,
    "NsdlClients_SecondHolderPAN" varchar, "NsdlClients_SecondHolderMapin" varchar,
    "NsdlClients_SecondHolderEmail" varchar, "NsdlClients_SecondHolderMobile" varchar,
    "NsdlClients_SecondHolderSMSFlag" varchar,
    "NsdlClients_BenThirdHolderName" varchar, "NsdlClients_ThirdHolderFatherHusbandName" varchar,
    "NsdlClients_ThirdHolderPAN" varchar, "NsdlClients_ThirdHolderMapin" varchar,
    "NsdlClients_ThirdHolderEmail" varchar, "NsdlClients_ThirdHolderMobile" varchar,
    "NsdlClients_ThirdHolderSMSFlag" varchar)
language sql as $$
    select NsdlClients_BenSecondHolderName, NsdlClients_SecondHolderFatherHusbandName,
           NsdlClients_SecondHolderPAN, NsdlClients_SecondHolderMapin, NsdlClients_SecondHolderEmail,
           NsdlClients_SecondHolderMobile, NsdlClients_SecondHolderSMSFlag,
           NsdlClients_BenThirdHolderName, NsdlClients_ThirdHolderFatherHusbandName,
           NsdlClients_ThirdHolderPAN, NsdlClients_ThirdHolderMapin, NsdlClients_ThirdHolderEmail,
           NsdlClients_ThirdHolderMobile, NsdlClients_ThirdHolderSMSFlag
    from Master_NsdlClients where NsdlClients_BenAccountID = ben_acc_id
$$;
