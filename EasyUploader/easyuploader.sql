-- EasyUploader database (MariaDB): the tables the EasyUploader client reads and writes.
-- Orders belong to an account (orders.account_id, the ids listed in EU_Accounts).
-- Dictionaries (order statuses, payment and shipping methods) use text ids.
CREATE TABLE order_statuses (id VARCHAR(50) PRIMARY KEY, name VARCHAR(100) NOT NULL);
CREATE TABLE payment_methods (id VARCHAR(50) PRIMARY KEY, name VARCHAR(100) NOT NULL);
CREATE TABLE shipping_methods (id VARCHAR(50) PRIMARY KEY, name VARCHAR(100) NOT NULL);
CREATE TABLE categories (
  id INT PRIMARY KEY AUTO_INCREMENT,
  parent_id INT NOT NULL DEFAULT 0,
  name VARCHAR(200) NOT NULL
);
-- KOD (product code) and EAN (barcode) are the two SKU fields.
CREATE TABLE products (
  id BIGINT PRIMARY KEY AUTO_INCREMENT,
  KOD VARCHAR(50),
  EAN VARCHAR(20),
  name VARCHAR(250) NOT NULL,
  description TEXT,
  price_gross DECIMAL(12,2) NOT NULL DEFAULT 0,
  vat_rate DECIMAL(5,2) NOT NULL DEFAULT 23,
  quantity DECIMAL(12,3) NOT NULL DEFAULT 0,
  weight DECIMAL(10,3),
  category_id INT
);
CREATE TABLE product_images (
  product_id BIGINT NOT NULL,
  position INT NOT NULL,
  url VARCHAR(500) NOT NULL,
  PRIMARY KEY (product_id, position)
);
CREATE TABLE orders (
  id BIGINT PRIMARY KEY AUTO_INCREMENT,
  account_id INT NOT NULL,
  number VARCHAR(50),
  created DATETIME NOT NULL,
  status_id VARCHAR(50),
  payment_method_id VARCHAR(50),
  shipping_method_id VARCHAR(50),
  shipping_cost DECIMAL(12,2) NOT NULL DEFAULT 0,
  currency CHAR(3) NOT NULL DEFAULT 'PLN',
  notes TEXT,
  want_invoice TINYINT(1) NOT NULL DEFAULT 0,
  imported TINYINT(1) NOT NULL DEFAULT 0,
  buyer_login VARCHAR(100),
  buyer_email VARCHAR(100),
  buyer_phone VARCHAR(30),
  buyer_name VARCHAR(200),
  buyer_company VARCHAR(200),
  buyer_vat_id VARCHAR(30),
  buyer_address VARCHAR(200),
  buyer_city VARCHAR(100),
  buyer_postcode VARCHAR(20),
  buyer_country CHAR(2),
  delivery_name VARCHAR(200),
  delivery_address VARCHAR(200),
  delivery_city VARCHAR(100),
  delivery_postcode VARCHAR(20),
  delivery_country CHAR(2)
);
CREATE TABLE order_positions (
  id BIGINT PRIMARY KEY AUTO_INCREMENT,
  order_id BIGINT NOT NULL,
  product_id BIGINT,
  symbol VARCHAR(50),
  name VARCHAR(250) NOT NULL,
  quantity DECIMAL(12,3) NOT NULL,
  price_gross DECIMAL(12,2) NOT NULL,
  vat_rate DECIMAL(5,2) NOT NULL
);
